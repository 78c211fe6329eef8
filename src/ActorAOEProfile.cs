/*
 * Holds the settings of one area-of-effect ability step and layers one profile over another. The
 * copy constructor starts from a fresh instance and takes from the other profile only the values
 * it has set. Unset scalars are marked by sentinels: NaN for the floats, UNDEF for the center
 * selection and -1 for the int flags. A value of 0 is therefore a real setting and is copied.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActorAOEProfile
{
	public ActorStunProfile stunProfile;
	public ActorKnockBackProfile knockBack;
	public ActorTurnToEvilProfile turnToEvil;
	public List<ActorModification> forAttack;
	public List<IInfluenceSatelite> satelitesForTarget; 
	public AbilityDragProfile dragProfile;
	public ActorShakeProfile shakeProfile;
	public GameObject effectPrefab;
	public ActorTimeEffect selfEffect; 
	public ActorDotProfile dotProfile;
	public ActorDamageProfile damageProfile;
	public ActorFormProfile form;
	/// <summary>
	/// NaN means unset; the copy constructor copies delay, period and duration only when they hold
	/// numbers.
	/// </summary>
	public float delay = float.NaN;
	public float duration = float.NaN;
	public float period = float.NaN;
	/// <summary>
	/// The int flags use -1 for unset, so 0 and 1 remain real values.
	/// </summary>
	public int useSelfPosition = -1;
	public ActorAOECenterSelection centerSelectionType = ActorAOECenterSelection.UNDEF;
	public int useRandomPosition = -1;
	public int useScreenCenter = -1;
	public int useTaunt = -1;
	public int makeDamage = -1;
	public int stopIfOwnerDead = -1;
	
	public ActorAOEProfile(ActorAOEProfile other)
	{
		// Each reference-typed setting is passed through LangUtils.Override with the other
		// profile's value.
		LangUtils.Override(ref stunProfile, other.stunProfile);
		LangUtils.Override(ref knockBack, other.knockBack);
		LangUtils.Override(ref turnToEvil, other.turnToEvil);
		LangUtils.Override(ref satelitesForTarget, other.satelitesForTarget);
		LangUtils.Override(ref forAttack, other.forAttack);
		LangUtils.Override(ref dragProfile, other.dragProfile);
		LangUtils.Override(ref damageProfile, other.damageProfile);
		LangUtils.Override(ref effectPrefab, other.effectPrefab);
		LangUtils.Override(ref selfEffect, other.selfEffect);
		LangUtils.Override(ref dotProfile, other.dotProfile);
		LangUtils.Override(ref shakeProfile, other.shakeProfile);
		LangUtils.Override(ref form, other.form);

		// Example: other.delay of NaN leaves delay at NaN, while other.delay of 0 sets delay to 0.
		if(!float.IsNaN(other.delay))
		{
			delay = other.delay;
		}

		if(!float.IsNaN(other.period))
		{
			period = other.period;
		}
		
		if(!float.IsNaN(other.duration))
		{
			duration = other.duration;
		}

		if(other.centerSelectionType != ActorAOECenterSelection.UNDEF)
		{
			centerSelectionType = other.centerSelectionType;
		}

		if(other.useSelfPosition != -1)
		{
			useSelfPosition = other.useSelfPosition;
		}

		if(other.useTaunt != -1)
		{
			useTaunt = other.useTaunt;
		}

		if(other.makeDamage != -1)
		{
			makeDamage = other.makeDamage;
		}

		if(other.stopIfOwnerDead != -1)
		{
			stopIfOwnerDead = other.stopIfOwnerDead;
		}
	}

	public ActorAOEProfile()
	{}
}
