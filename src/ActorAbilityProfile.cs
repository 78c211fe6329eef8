/*
 * Serves as the base for an actor's ability. It tracks a cooldown counted down each frame, creates
 * concrete ability subclasses by reflection from an AbilityRef, and offers static helpers that
 * wrap modifications and effects into timed satelites. CreateInstance builds the object and calls
 * Init(conf). Init copies the cast animation, cooldown and targets, then hands the XML parameters
 * to InitParams for subclasses. Update must be called every frame for the remaining cooldown to
 * run down and for the UI button to show progress.
 */
using System.Collections.Generic;
using System.Xml;
using System;
using UnityEngine;

public class ActorAbilityProfile
{
	public Vector3 position;
	public bool positionActual = false;
	/// <summary>
	/// Lowering the cooldown also clamps the remaining time: with 3 s left, setting 2 leaves 2 s.
	/// </summary>
	public float	cooldownSec
	{
		get
		{
			return _cooldownSec;
		}

		set
		{
			_cooldownSec = value;
			
			if(_cooldownSecRest > value)
			{
				_cooldownSecRest = value;
			}
		}
	}
	
	/// <summary>
	/// True during a small cooldown as well as when the remaining time has run out.
	/// </summary>
	public bool		available 			{ get { return _smallCoolDown || _cooldownSecRest <= 0.0f; } }
	public bool		autoCast = true;
	
	public float	hpPart = 1.0f;
	public int		amountCallback = 1;

	public AbilityRef reference;
	public bool skipFirstCast = false;
	public ActorAnimationProfile animProfile = new ActorAnimationProfile();
	public AbilityDragProfile dragProfile;
	public ActorTargets targets;
	public AbilityButton uiButton;

	private float _cooldownSec = 1f;
	private float _cooldownSecRest = 0.0f;
	private bool _smallCoolDown = false;

	public List<IInfluenceSatelite> actorSatelites; 
	public List<ActorModification> passiveBuff; 
	public List<AbilityProfile<ActorAOEProfile>> aoeProfiles;
	public List<AbilityProfile<AbilityAttackProfile>> attackProfiles;
	
	public void ApplyCoolDown(ActorsResolver resolver, Actor actor)
	{
		_smallCoolDown = false;
		_cooldownSecRest = cooldownSec;
	}

	/// <summary>
	/// Sets a remaining time of 0.5 s but marks it as small, so available stays true while it runs;
	/// ApplyCoolDown clears the mark.
	/// </summary>
	public void ApplySmallCoolDown()
	{
		_smallCoolDown = true;
		_cooldownSecRest = 0.5f;
	}

	public void ResetCoolDown()
	{
		_cooldownSecRest = 0;
	}
	
	public void Destroy()
	{
		if(null != this.uiButton)
		{
			this.uiButton.Release();
			this.uiButton = null;
		}
	}
	
	/// <summary>
	/// Returns true only on the frame the remaining cooldown reaches zero, and clamps it to 0 then;
	/// when nothing is left it returns false.
	/// </summary>
	public bool Update(ActorsResolver resolver)
	{
		if(0.0f < _cooldownSecRest)
		{
			_cooldownSecRest -= Time.deltaTime;
			
			if(null != uiButton)
			{
				uiButton.SetCooldownProgress(cooldownSec, _cooldownSecRest);
			}
		
			if(_cooldownSecRest <= 0.0f)
			{
				_cooldownSecRest = 0;
				return true;
			}
		}		
		
		return false;
	}

	public static ActorAbilityProfile CreateInstance(AbilityRef conf)
	{
		// The type named by conf.classAbility must derive from ActorAbilityProfile and have a
		// public parameterless constructor; otherwise the creation throws or the cast gives null.
		object instance = Activator.CreateInstance(Type.GetType(conf.classAbility));
		var abilityProfile = instance as ActorAbilityProfile;
		
		abilityProfile.Init(conf);
		
		return abilityProfile;
	}
	
	/// <summary>
	/// For each modification, adds a timed modifier together with its effect. When the property has
	/// an off-hand counterpart, it also adds a second timed modifier for that property with the
	/// same operator and value but no effect.
	/// </summary>
	public static void AddModificationSatelites(object parent_, Dictionary<ActorModification, ActorTimeEffect> modifications, ref List<IInfluenceSatelite> satelites)
	{
		foreach(var kvp in modifications)
		{
			AddModificationSatelite(parent_, kvp.Key, kvp.Value, ref satelites, true);
			
			var offHandProp = ActorConfCalculator.GetOffHandProperty(kvp.Key.property_);
			
			if(offHandProp != ActorProperty.UNDEFINED)
			{
				var offHandMod = new ActorModification(offHandProp, kvp.Key.operator_, kvp.Key.value_);
				AddModificationSatelite(parent_, offHandMod, kvp.Value, ref satelites, false);
			}
		}
	}

	/// <summary>
	/// The modifier and the optional effect both last timeEffect.duration; the effect is added only
	/// when withEffect is set and a prefab name is given.
	/// </summary>
	public static void AddModificationSatelite(object parent_, ActorModification modification, ActorTimeEffect timeEffect, ref List<IInfluenceSatelite> satelites, bool withEffect)
	{
		var saModifier = new ModificationSatelite(modification);
		AddTimeSatelite(parent_, saModifier, timeEffect.duration, ref satelites);

		if(withEffect && 0 < timeEffect.prefabName.Length)
		{
			var saEffect = new EffectSatelite(DungeonUtils.LoadFXPrefab(timeEffect.prefabName), timeEffect.dummy);			
			AddTimeSatelite(parent_, saEffect, timeEffect.duration, ref satelites);
		}
	}

	public static void AddTimeSatelite(object parent_, ActorAction cmd, float duration, ref List<IInfluenceSatelite> satelites)
	{
		var timedSatelite = new ActorTimeSatelite(cmd, duration);
		timedSatelite.parent = parent_;

		AddSatelite(timedSatelite, ref satelites);
	}

	/// <summary>
	/// The list is created on first use, which is why it is passed by ref.
	/// </summary>
	public static void AddSatelite(IInfluenceSatelite satelite, ref List<IInfluenceSatelite> satelites)
	{
		if(null == satelites)
		{
			satelites = new List<IInfluenceSatelite>();
		}
		
		satelites.Add(satelite);
	}

	public virtual void Init()
	{}

	protected virtual void Init(AbilityRef conf)
	{
		this.animProfile.animationName = conf.castAnimation;
		this.animProfile.time = conf.castTime;
		// Goes through the setter, so any remaining cooldown is clamped to the configured value.
		this.cooldownSec = conf.cooldown;
		this.targets = conf.targets;
		this.reference = conf;
		// Runs last, so subclasses parsing their parameters can already read reference, targets
		// and cooldown.
		this.InitParams(conf.paramsAbility);
	}
	
	protected virtual void InitParams(XmlNode node)
	{}

	public virtual void EmmitAction(ActorsResolver resolver, Actor actor, int callNumber)
	{}

	public override string ToString()
	{
		return this.reference.id;
	}
}
