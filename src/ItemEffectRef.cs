using System.Xml;
using UnityEngine;
using Zenmetor.Localization;

public class ItemEffectRef : ReferenceItem {
	
	/// <summary>
	/// effect class name to create instance oF
	/// </summary>
	public string className;
	
	public string nameId;
	public string descriptionId; // may contain place holdrs for parameters from classParam

	public string name { 
		get { return Zenmetor.Localization.Strings.GetString( nameId); }
		private set {}
	}

	public string description {
		get { return Zenmetor.Localization.Strings.GetString( descriptionId); }
		private set {}
	}
	
	/// <summary>
	/// class specific parameters
	/// </summary>
	public XmlElement params_;

	/// <summary>
	/// first upgrade step value specific for the item effect
	/// </summary>
	public float upgrV1;
	public float upgrV2;
	public float upgrV3;
	
	public ItemEffectRef (string id) : base(id) {
	}
	
	/// <summary>
	/// With useLarge the id gets a prefix, e.g. "fire" becomes "itemEffect_fire". Otherwise refId
	/// is used unchanged.
	/// </summary>
	public static ItemEffectRef Get(string refId, bool useLarge) {
		return Reference.Get<ItemEffectRef>(useLarge ? LargeId(refId) : refId);
	}
	
	/// <summary>
	/// Uses the same id rule as Get, but through Reference.Find.
	/// </summary>
	public static ItemEffectRef Find(string refId, bool useLarge) {
		return Reference.Find<ItemEffectRef>(useLarge ? LargeId(refId) : refId);
	}
	
	public static string LargeId(string refId) {
		return "itemEffect_" + refId;
	}
}
