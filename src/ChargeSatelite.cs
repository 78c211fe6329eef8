/*
 * Effect satellite whose match check also requires the other side to be a ChargeSatelite, so it
 * never matches a plain EffectSatelite with the same prefab, dummy and parent. Copies keep the
 * prefab, dummy, auto-finish flag and parent.
 */
using System;
using UnityEngine;

public class ChargeSatelite: EffectSatelite {

	public ChargeSatelite(GameObject prefab, DummyMgr.Type dummy): base(prefab, dummy) {}
	public ChargeSatelite(GameObject prefab, DummyMgr.Type dummy, bool autoFinish): base(prefab, dummy, autoFinish) {}

	#region IInfluence
	public override bool IsTheSame(IInfluence influence) {
		ChargeSatelite effectCharge = influence as ChargeSatelite;
		return (effectCharge != null) && base.IsTheSame(effectCharge);
	}
	public override IInfluence MakeTheSame() {
		ChargeSatelite eff = new ChargeSatelite(_prefab, _dummy, _autoFinish);
		eff.parent = parent;
		return eff;
	}
	#endregion

}
