/*
 * Tracks achievement progress by reference id and reports it, along with two leaderboard scores,
 * through Unity's Social API. The constructor loads saved progress records from analytics, indexes
 * achievement references by type, and hooks currency changes. Gameplay Report methods pick
 * references by type or parameter and raise progress, which never drops. Each raise flags the core
 * save section and can send to the service at once. Login sends all progress and scores; Finish
 * unhooks the events.
 */
using UnityEngine;
using System.Collections.Generic;

public class SocialHandler
{
    private class Logger : LoggerSingleton <Logger>
    {
        public Logger()
        {
            SetLoggerName("App.Social");
        }
    }

    private CoreContext		_core;

    /// <summary>
    /// OnAchievementCompleted fires when progress reaches the reference's maxValue. Shutdown drops
    /// all subscribers.
    /// </summary>
    public class Events
    {
        public System.Action<AchievementGCData>	OnAchievementCompleted;

        public void Shutdown()
        {
            OnAchievementCompleted = null;
        }
    }

    public Events events = new Events();

    /// <summary>
    /// Lists are created for type values 0–15, so a reference with a type outside that range throws
    /// when indexed during Init.
    /// </summary>
    private Dictionary<AchievementType, List<AchievementGCRef>> _achievementRefsByType = new Dictionary<AchievementType, List<AchievementGCRef>>();
    /// <summary>
    /// Holds the same record objects as _core.analytics.achievements, so progress changes reach
    /// both.
    /// </summary>
    private Dictionary<string, AchievementGCData>	_achievements = new Dictionary<string, AchievementGCData>();

    public SocialHandler(CoreContext core)
    {
        _core = core;
        _core.player.OnHardChanged += Handle_HardChanged;
        _core.player.OnSoftChanged += Handle_SoftChanged;
        Init();
    }

    private void Init()
    {
        // Saved records whose reference no longer resolves are left out.
        _core.analytics.achievements.ForEach(d =>
        {
            if(d.GetReference() != null)
            {
                AddAchievement(d);
            }
        });

        for(int i = 0; i < 16; i++)
        {
            _achievementRefsByType[(AchievementType)i] = new List<AchievementGCRef>();
        }

        List<AchievementGCRef> refs = Reference.GetList<AchievementGCRef>();
        refs.ForEach(aRef =>
        {
            _achievementRefsByType[aRef.type].Add(aRef);
        });
    }

    private void Handle_HardChanged(int oldValue, int newValue)
    {
        // Hard-currency spending is not reported during the tutorial, while soft-currency spending
        // is reported whenever it occurs.
        if(!_core.isTutorial && oldValue > newValue)
        {
            ReportSpendMoney("hard", oldValue - newValue, false);
        }
    }

    private void Handle_SoftChanged(int oldValue, int newValue)
    {
        if(oldValue > newValue)
        {
            ReportSpendMoney("soft", oldValue - newValue, false);
        }
    }

    public void Finish()
    {
        if(_core != null)
        {
            _core.player.OnHardChanged -= Handle_HardChanged;
            _core.player.OnSoftChanged -= Handle_SoftChanged;
            _core = null;
        }

        events.Shutdown();
        events = null;
    }

	private void AddAchievement(AchievementGCData data)
	{
		_achievements [data.GetReference().id] = data;
	}

	public void Login()
	{
		Login(null, null);
	}

	public void Login(System.Action onSuccess, System.Action onFail)
	{
		// On success, all progress and both scores are sent before onSuccess runs.
		Social.localUser.Authenticate((bool result)=>{
			isAuthenticated = result;
			if(result)
			{
				SendAchievements();
				CheckLeaderBoards();
				onSuccess.InvokeEvent();
			}else{
				onFail.InvokeEvent();
			}
		});
	}

	/// <summary>
	/// When not yet authenticated, logs in first and opens the UI only if login succeeds.
	/// </summary>
	public void ShowAchievements()
	{
		if(isAuthenticated)
		{
			Social.ShowAchievementsUI ();
		}
		else
		{
			Login(Social.ShowAchievementsUI, null);
		}
	}
	
	public void ShowLeaderboards()
	{
		if(isAuthenticated)
		{
			Social.ShowLeaderboardUI ();
		}
		else
		{
			Login(Social.ShowLeaderboardUI, null);
		}
	}

	public List<AchievementGCData> GetCompletedAchievementsForContext(AchievementContext context)
	{
		List<AchievementGCData> result = new List<AchievementGCData>();
		foreach (KeyValuePair<string, AchievementGCData> pair in _achievements)
		{
			var achGCData = pair.Value;
			// UI_AND_MAP achievements match any context.
			if(achGCData.GetReference().context == AchievementContext.UI_AND_MAP || 
			   context == achGCData.GetReference().context)
			{
				// Only completed records not yet marked shown are returned; after Show is called
				// they drop out.
				if(achGCData.IsCompleted() && !achGCData.IsShown())
				{
					result.Add(achGCData);
				}
			}
		}
		return result;
	}

	public void ReportAchievementDelta(string refId, int deltaValue, bool sendImmediatly)
	{
		AchievementGCData data = null;
		if(!TryGetData(refId, out data))
		{
			return;
		}
		// For example, progress 3 with delta 2 requests 5, which ReportAchievementProgress then
		// clamps to maxValue.
		ReportAchievementProgress(data, data.progress + deltaValue, sendImmediatly);
	}

	public void ReportAchievementAbsolute(string refId, int absolutValue, bool sendImmediatly)
	{
		AchievementGCData data = null;
		if(!TryGetData(refId, out data))
		{
			return;
		}
		ReportAchievementProgress(data, absolutValue, sendImmediatly);
	}

	/// <summary>
	/// Sends every record, sent or not; SendAchievementProgress does nothing while unauthenticated.
	/// </summary>
	public void SendAchievements()
	{
		foreach (KeyValuePair<string, AchievementGCData> pair in _achievements)
		{
			SendAchievementProgress(pair.Value);
		}
	}

	private void SetLeaderboardScore(string leaderboardID, int score)
	{
		if(!isAuthenticated) return;
		Social.ReportScore (score, leaderboardID, (bool result)=>{
		});
	}

	private bool isAuthenticated { get; set; }

	private void CheckLeaderBoards()
	{
		SetLeaderboardScore ("EPICHEROES_BOARD_PARTY_LEVEL_SCORE", _core.partyLevel);
		SetLeaderboardScore ("EPICHEROES_BOARD_STARS_AMOUNT_SCORE", _core.missionManager.starsCollected);
	}

	/// <summary>
	/// Returns false for completed records, so they stop updating, and for ids without a reference.
	/// A valid unknown id gets a new record, stored in both the analytics list and the dictionary.
	/// </summary>
	private bool TryGetData(string refId_, out AchievementGCData data)
	{
		data = null;
		if (_achievements.TryGetValue (refId_, out data)) {
			return !data.IsCompleted();
		}else{
			data = new AchievementGCData ();
			data.refId = refId_;
			if (data.GetReference() == null) {
				return false;
			}else{
				_core.analytics.achievements.Add(data);
				AddAchievement(data);
				return true;
			}
		}
	}

	private void SendAchievementProgress(AchievementGCData data)
	{
		if(!isAuthenticated) return;
		// Percent is computed in float; for example, progress 3 with maxValue 4 reports 75.
		Social.ReportProgress(data.GetReference().gcId, 100f*data.progress / data.GetReference().maxValue,
		                      (bool result)=>{
			if(result)
			{
				// The callback can arrive later, so the sent flag is written only while the app is
				// still valid.
				if(App.IsValid(_core.app))
				{
					data.sent = true;
				}
			}
			                      });
	}

	private void ReportAchievementProgress(AchievementGCData data, int absolutValue, bool sendImmediatly)
	{
		// For example, with maxValue 10, progress 8 and value 15: value becomes 10, so progress
		// rises to 10 and completes. A value at or below the current progress changes nothing.
		int value = Mathf.Min (absolutValue, data.GetReference ().maxValue);
		if (data.progress < value) {
			data.progress = value;
			if(data.GetReference().maxValue == data.progress)
			{
				data.complete = true;
				events.OnAchievementCompleted.InvokeEvent(data);
			}
			data.sent = false;
			// Any rise clears the sent flag, so the next SendAchievements resends it, and flags
			// the core section for saving.
			_core.app.saveFlags.Set (SaveManager.SaveType.Core);
			if(sendImmediatly)
			{
				SendAchievementProgress(data);
			}	
		}

	}

	public void ReportTutorialFinished(bool sendImmediatly)
	{
		ReportAchievementAbsolute("gca_finish_tutorial", 1, sendImmediatly);
	}

	public void ReportBruteForce(bool sendImmediatly)
	{
		ReportAchievementAbsolute("gca_brute_force", 1, sendImmediatly);
	}

	public void ReportMaxUpgradePassive(bool sendImmediatly)
	{
		ReportAchievementAbsolute("gca_max_upgrade_passive", 1, sendImmediatly);
	}

	public void ReportMaxUpgradeActive(int colPercent, bool sendImmediatly)
	{
		ReportAchievementAbsolute("gca_max_upgrade_active", colPercent, sendImmediatly);
	}

	public void ReportBuyHero(string heroId, bool sendImmediatly)
	{
		// Matches by substring, so any reference whose param1 contains heroId gains 1. Every
		// BUY_HEROES reference then gains 1 as well.
		_achievementRefsByType[AchievementType.BUY_HERO].ForEach((aRef)=>{
			if(aRef.param1.Contains(heroId)){
				ReportAchievementDelta(aRef.id, 1, sendImmediatly);
			}
		});
		ReportAchievementByDelta(AchievementType.BUY_HEROES, 1, sendImmediatly);
	}

	private void ReportAchievementByParam(AchievementType type, string id, int amount, bool sendImmediatly)
	{
		// Unlike the hero check, this matches param1 exactly.
		_achievementRefsByType[type].ForEach((aRef)=>{
			if(id == aRef.param1)
			{
				ReportAchievementDelta(aRef.id, amount, sendImmediatly);
			}
		});
	}

	public void ReportCompleteMission(string missionId, bool sendImmediatly)
	{
		ReportAchievementByParam(AchievementType.COMPLETE_MISSION, missionId, 1, sendImmediatly);
	}

	public void ReportKilledBoss(string bossId, bool sendImmediatly)
	{
		ReportAchievementByParam(AchievementType.KILL_BOSS, bossId, 1, sendImmediatly);
	}

	public void ReportCollectMoney(string currency, int amount, bool sendImmediatly)
	{
		ReportAchievementByParam(AchievementType.COLLECT_MONEY, currency, amount, sendImmediatly);
	}

	public void ReportPurchaseItems(string currency, int amount, bool sendImmediatly)
	{
		ReportAchievementByParam(AchievementType.PURCHASE_ITEMS, currency, amount, sendImmediatly);
	}

	public void ReportSpendMoney(string currency, int amount, bool sendImmediatly)
	{
		ReportAchievementByParam(AchievementType.SPEND_MONEY, currency, amount, sendImmediatly);
	}

	private void ReportAchievementByDelta(AchievementType type, int amount, bool sendImmediatly)
	{
		// Applies the same delta to every reference of the type, whatever its param1.
		_achievementRefsByType[type].ForEach(aRef => ReportAchievementDelta(aRef.id, amount, sendImmediatly));
	}

	public void ReportKilledMonsters(int amount, bool sendImmediatly)
	{
		ReportAchievementByDelta(AchievementType.KILL_MONSTERS, amount, sendImmediatly);
	}

	public void ReportWinBattles(int amount, bool sendImmediatly)
	{
		ReportAchievementByDelta(AchievementType.WIN_BATTLES, amount, sendImmediatly);
	}

	public void ReportLoseBattles(int amount, bool sendImmediatly)
	{
		ReportAchievementByDelta(AchievementType.LOSE_BATTLES, amount, sendImmediatly);
	}

	/// <summary>
	/// Without a currency, every PURCHASE_ITEMS reference is increased, not only those matching a
	/// currency.
	/// </summary>
	public void ReportPurchaseItems(int amount, bool sendImmediatly)
	{
		ReportAchievementByDelta(AchievementType.PURCHASE_ITEMS, amount, sendImmediatly);
	}

	public void ReportCollectAllBags(int amount, bool sendImmediatly)
	{
		ReportAchievementByDelta(AchievementType.COLLECT_ALL_BAGS, amount, sendImmediatly);
	}

	private void ReportAchievementByAbsolute(AchievementType type, int amount, bool sendImmediatly)
	{
		// Passes the same absolute value to every reference of the type, for example a hero level.
		_achievementRefsByType[type].ForEach(aRef => ReportAchievementAbsolute(aRef.id, amount, sendImmediatly));
	}

	public void ReportHeroLevel(int level, bool sendImmediatly)
	{
		ReportAchievementByAbsolute(AchievementType.HERO_LEVEL, level, sendImmediatly);
	}

	public void ReportUpgradeItem(int upgrade, bool sendImmediatly)
	{
		ReportAchievementByAbsolute(AchievementType.UPGRADE_ITEM, upgrade, sendImmediatly);
	}

	public void ReportWinInRow(int amount, bool sendImmediatly)
	{
		ReportAchievementByAbsolute(AchievementType.WIN_IN_ROW, amount, sendImmediatly);
	}

	public void ReportLoseInRow(int amount, bool sendImmediatly)
	{
		ReportAchievementByAbsolute(AchievementType.LOSE_IN_ROW, amount, sendImmediatly);
	}
}
