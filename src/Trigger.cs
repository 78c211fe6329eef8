using System;
using System.Xml.Serialization;
using UnityEngine;

// trigger reprisesents area that will notify its listeners
// that something have done something with it
// replaces activating area
public class Trigger : Area
{
	public bool triggered;
	public bool occupied;

	// instead of removing active flag, we can just disable
	// the area so it will not react on tasks/pred.s
	public bool enabled = true;

	public Configuration GetCfg() { return cfg as Configuration; }

	/// <summary>
	/// Copies the runtime flags from another trigger; entities of another type are ignored.
	/// </summary>
	public override void ApplyState(Entity other)
	{
		var trigger = other as Trigger;
		if (trigger != null)
		{
			this.enabled   = trigger.enabled;
			this.triggered = trigger.triggered;
			this.occupied  = trigger.occupied;
		}
	}

	[Serializable, XmlTypeAttribute("Trigger.Configuration")]
	new public class Configuration : Area.Configuration
	{
	}
}
