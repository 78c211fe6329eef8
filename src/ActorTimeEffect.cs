/*
 * Data holder for an effect: dummy slot, prefab name (empty by default) and duration (infinite by
 * default).
 */
using UnityEngine;
using System;

public class ActorTimeEffect
{
	public DummyMgr.Type dummy;
	public string        prefabName = String.Empty;
	public float 		 duration = Mathf.Infinity;
}
