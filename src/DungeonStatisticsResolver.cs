/*
 * Accumulates statistics for one dungeon run: rewards, kills, bag-collection flags, loot,
 * experience per actor and ability-use counts. Other processes write most fields directly.
 * CollectCombatStatistics records the hero count when combat starts and asks ActorsResolver to
 * collect experience when it finishes.
 */
using System;
using System.Collections.Generic;
using Zenmetor;
using Zenmetor.RuntimeDataProtection;
using UnityEngine;
using Random = UnityEngine.Random;

public class DungeonStatisticsResolver : GameProcess
{
	public DungeonStatisticsResolver(DungeonContext ctx)
	{
		this.ctx = ctx;
	}

	private DungeonContext ctx;

	public int startAmountHeroInCombat;
	public int amountKilledMonstersInDungeon;
	
	/// <summary>
	/// Wrapped in Encrypted&lt;int&gt;, and read through an int cast.
	/// </summary>
	public Encrypted<int> generalSoftInDungeon = 0;
	public Encrypted<int> generalHardInDungeon = 0;
	
	public bool thereIsBagsInTransitions;
	public bool bagsInTransitionsWasLost;

	public List<string> lootItems = new List<string>();
	public List<PlayerData.Currency> lootCurrencies = new List<PlayerData.Currency>();

	private Dictionary<string, float> _experiences = new Dictionary<string, float>();
	private Dictionary<string, Dictionary<string, int>> _abilitiesCast = new Dictionary<string, Dictionary<string, int>>();
	
	private static Dictionary<string, int> tmpNullDictionary = new Dictionary<string, int>();


	public bool IsAllBagsInTransitionWasCollect()
	{
		return thereIsBagsInTransitions && !bagsInTransitionsWasLost;
	}
	
	public int GetSoftReward()
	{
		// The value is already an int, so rounding up leaves it unchanged.
		return Mathf.CeilToInt((int)generalSoftInDungeon);
	}

	public int GetHardReward()
	{
		return Mathf.CeilToInt((int)generalHardInDungeon);
	}

	/// <summary>
	/// Sums experience per refId; GetXp rounds the total up and returns 0 for unknown ids.
	/// </summary>
	public void AddXp(string refId, float xp)
	{
		if (_experiences.ContainsKey(refId))
		{
			_experiences[refId] += xp;
		}
		else
		{
			_experiences[refId] = xp;
		}
	}

	public int GetXp(string refId)
	{
		return _experiences.ContainsKey(refId) ? Mathf.CeilToInt(_experiences[refId]) : 0;
	}

	public void AddAbility(string refId, string abilityRefId)
	{
		if (!_abilitiesCast.ContainsKey(refId))
		{
			_abilitiesCast[refId] = new Dictionary<string, int>();
		}
		if (_abilitiesCast[refId].ContainsKey(abilityRefId))
		{
			_abilitiesCast[refId][abilityRefId]++;
		}
		else
		{
			_abilitiesCast[refId][abilityRefId] = 1;
		}
	}

	public Dictionary<string, int> GetAbilities(string refId)
	{
		// Unknown ids get one shared static empty dictionary, so anything written into it would be
		// seen by every later caller.
		return _abilitiesCast.ContainsKey(refId) ? _abilitiesCast[refId] : tmpNullDictionary;
	}

	public bool IsAnyAbilityUsed()
	{
		// True once any ability has been recorded for any actor.
		return 0 < _abilitiesCast.Count;
	}

	public enum CheckPoint
	{
		START_COMBAT,
		FINISH_COMBAT
	}
	

	public void CollectCombatStatistics(CheckPoint checkPoint)
	{
		switch (checkPoint)
		{
			case CheckPoint.START_COMBAT:
				startAmountHeroInCombat = ctx.processes.Get<ActorsResolver>().allHeroes.Count;
				break;
			case CheckPoint.FINISH_COMBAT:
				ctx.processes.Get<ActorsResolver>().CollectExperience();
				break;
		}
	}

	public string GetHeroesItemDebugInfo()
	{
		return string.Empty;
	}

}
