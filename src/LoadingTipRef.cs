/*
 * Holds loading screen tip data: a context, tags and a text that is looked up from tipTextId each
 * time tipText is read.
 */
using System.Collections.Generic;
using Zenmetor.Localization;

public class LoadingTipRef : ReferenceItem {

	public enum Context {
		UNDEFINED, 
		ANY,
		MAP,
		UI,
		DUNGEON,
	}

	public string tipTextId; // may contain place holdrs for parameters from classParam

	public string tipText {
		get { return Zenmetor.Localization.Strings.GetString( tipTextId); }
		private set {}
	}

	public string splashId;
	public string splashHero;

	public Context context;
	public List<string> tags;

	public string key;

	public LoadingTipRef(string id) : base(id) {}

	public override void OnDeserialized ()
	{
		base.OnDeserialized ();

		// Tags may be null, and then nothing is done; otherwise null and empty entries are
		// removed, so {"a", "", "b"} becomes {"a", "b"}.
		if (tags != null) {
			tags.RemoveAll(a=> {
				return string.IsNullOrEmpty(a);
			});
		}

	}

}
