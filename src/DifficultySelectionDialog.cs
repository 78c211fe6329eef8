/*
 * Shows the pre-battle panel for either a mission or a standalone mine or city battle, and reports
 * the player's choice through a result handler. The mission path fills a left panel with a label,
 * a description and one status plate chosen by cooldown, stars or hero requirements. For regular
 * missions it also fills a right panel with one reward plate per difficulty, and picking a plate
 * sets the selected difficulty and the Start button's text and state. The battle path shows fixed
 * mine images and hands back the stored battle on Start. Update handles Escape and, while a
 * cooldown is shown, ticks the countdown and refreshes the panels when it ends.
 */
using System;
using System.Collections.Generic;
using Zenmetor.Localization;
using UnityEngine;

public class DifficultySelectionDialog : AbstractDialog 
{
	public enum ResultAction
	{
		StartBattle = 0,
		Close,
		BuyHero,
	}
	
	public SpriteText speedUpTimerText = null;
	public UIButton speedUpButton = null;
	public GameObject speedUpPlate = null;
	
	public SpriteText starsRequiredText = null;
	public UIButton starsRequiredButton = null;
	public GameObject starsRequiredPlate = null;
	
	public SpriteText heroRequiredClass = null;
	public GameObject heroRequiredPlate = null;
	public GameObject heroRequiredLabels = null;
	public UIButton heroRequiredButton = null;
	
	public GameObject plateBackground = null;
	public SpriteText storyImageLabel = null; // To Define Story/Elite or City Mission
	
	public SimpleSprite storyImageSmall = null;
	public GameObject storyImageSmallPlate = null;
	
	public SpriteText missionTitle = null;
	public UIProgressBar starsBar = null;
	public SpriteText descriptionText = null;
	public GameObject missionStatusPlate = null;
	
	
	public UISpritesAlligner rewardsAlligner = null;
	public GameObject selectDifficultyPlate = null;
	
	public SimpleSprite storyImageBig = null;
	
	public UIButton closeButton = null;
	public UIButton exitButton = null;
	public UIButton startButton = null;

	HeroPortraitStd _heroPortrait;
	Mission _mission;
	/// <summary>
	/// _battle is set only by the battle path and _mission only by the mission path;
	/// OnStartButtonPressed tells the two paths apart by checking whether _mission is null.
	/// </summary>
	BattleInfo? _battle = null;
	bool _selectedReplay = false;
	RewardPlate _selectedRewardPlate;

	MissionDifficulty _selectedDifficulty;
	
	Action<ResultAction, BattleInfo?> _resultHandler;
	
	List<RewardPlate> _rewardPlates = new List<RewardPlate>();

	/// <summary>
	/// _seconds caches the seconds component last drawn, so the countdown text is rebuilt only when
	/// that value changes.
	/// </summary>
	bool _updateTimer = true;
	int _seconds = -1;
	
	/// <summary>
	/// Only this mission overload sets difficultySelectionShown, and Update requires that flag
	/// before Escape closes the dialog.
	/// </summary>
	static public DifficultySelectionDialog ShowDialog(App app, Mission mission, Action<ResultAction, BattleInfo?> resultHandler)
	{
		DifficultySelectionDialog dialog = (DifficultySelectionDialog)ShowDialog(app,_prefabName);		
		dialog.SetContent(mission, resultHandler);
		app.difficultySelectionShown = true;
		return dialog;
	}
	
	static public DifficultySelectionDialog ShowDialog(App app, BattleInfo battle, Action<ResultAction, BattleInfo?> resultHandler)
	{
		DifficultySelectionDialog dialog = (DifficultySelectionDialog)ShowDialog(app,_prefabName);		
		dialog.SetContent(battle, resultHandler);
		return dialog;
	}

	protected override string GetPrefabName()
	{
		return _prefabName;
	}

	const string _prefabName = "DifficultySelectionDialog";

	/// <summary>
	/// Elite adds 3 to the difficulty's integer value before the lookup: a value of 1 with elite
	/// set gives index 4, "Impossible". Indexes outside 0 to 6 return an empty string.
	/// </summary>
	static public string GetDifficultyName(MissionDifficulty difficulty, bool elite)
	{
		int nameIndex = (int)difficulty + (elite? 3 : 0);
		switch (nameIndex)
		{
			case 0:
				return Strings.GetString("Easy");
			case 1:
				return Strings.GetString("Normal");
			case 2:
				return Strings.GetString("Hard");
			case 3:
				return Strings.GetString("Very Hard");
			case 4:
				return Strings.GetString("Impossible");
			case 5:
				return Strings.GetString("Insane");
			case 6:
				return Strings.GetString("Godlike");
		}
		return string.Empty; 
	}

	bool IsStarsRequired(Mission mission)
	{
		int starsCollected = _app.coreCtx.missionManager.starsCollected;

		// For example, 30 stars required with 25 collected still needs stars, unless the stars
		// unlock dialog has set starsUnlockedManually.
		return mission.starsRequired > starsCollected && !mission.starsUnlockedManually;
	}

	void SetTexture(SimpleSprite s, string path)
	{
		s.SetTexture(AssetBundlesUtils.CheckLoadAndInstantiateTexture(App.uiTexturesPath + path));
        s.SetUVs(new Rect(0, 0, 1, 1));
	}
	
	void SetCommonContent(Action<ResultAction, BattleInfo?> resultHandler)
	{
		_resultHandler = resultHandler;
		startButton.Text = Strings.GetString("Start");
		
		// Handlers are added and never removed, so each SetContent call adds one more subscription
		// per button. The close and exit buttons both route to OnCloseButtonPressed.
		startButton.GetComponent<ButtonProcessor>().OnButtonPressed += OnStartButtonPressed;
		speedUpButton.GetComponent<ButtonProcessor>().OnButtonPressed += OnSpeedUpButtonPressed;
		closeButton.GetComponent<ButtonProcessor>().OnButtonPressed += OnCloseButtonPressed;
		exitButton.GetComponent<ButtonProcessor>().OnButtonPressed += OnCloseButtonPressed;
		starsRequiredButton.GetComponent<ButtonProcessor>().OnButtonPressed += OnStarsUnlockButtonPressed;
		heroRequiredButton.GetComponent<ButtonProcessor>().OnButtonPressed += OnHeroRequiredButtonPressed;
	}

	/// <summary>
	/// Requires a non-null battle, since it reads battle.Value. The countdown is switched off
	/// because Update's timer branch reads _mission, which this path leaves null.
	/// </summary>
	void SetLeftContent(BattleInfo? battle)
	{
		ShowMissionStatusPlate(null, false);

		plateBackground.SetVisible(false);
		storyImageSmallPlate.SetVisible(false);
		starsRequiredPlate.SetVisible(false);
		
		heroRequiredPlate.SetVisible(false);
		speedUpPlate.SetVisible(false);
		
		_updateTimer = false;
		
		storyImageSmallPlate.SetVisible(true);
		
		SetTexture(storyImageSmall, "Missions/left_mine");
		storyImageLabel.Text = Strings.GetString("Mine Mission");
		
		descriptionText.Text = battle.Value.battleRef.description;
		missionTitle.Text = battle.Value.battleRef.title;
		
		
	}

	void SetRightContent(BattleInfo? battle)
	{
		selectDifficultyPlate.SetVisible(false);
		storyImageBig.gameObject.SetVisible(false);
		
		SetTexture(storyImageBig, "Missions/right_mine");
		storyImageBig.gameObject.SetVisible(true);
	}
	
	void SetContent(BattleInfo battle, Action<ResultAction, BattleInfo?> resultHandler) // For Mines/City Mission
	{
		SetCommonContent(resultHandler);
		
		_battle = battle;
		SetLeftContent(battle);
		SetRightContent(battle);
	}
	
	
	void SetRightContent(Mission mission)
    {
		selectDifficultyPlate.SetVisible(false);
		storyImageBig.gameObject.SetVisible(false);
		
		if (!mission.isCityMission && !mission.isMineMission)
		{
			selectDifficultyPlate.SetVisible(true);
			
			// Creates one reward plate per difficulty from Easy through VeryHard. The second
			// Battles argument is true for each difficulty at or below the completed one.
			for (MissionDifficulty difficulty = MissionDifficulty.Easy; difficulty <= MissionDifficulty.VeryHard; ++difficulty)
			{
				GameObject prefab = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "Dialogs/RewardPlate");
				RewardPlate rewardPlate = prefab.GetComponent<RewardPlate>();
				rewardPlate.OnPlatePressed += HandleRewardPlatePressed;
				_rewardPlates.Add(rewardPlate);
				rewardsAlligner.AddSprite(rewardPlate.GetComponent<SpriteRoot>());
				
				BattleRef battleRef = mission.Battles(difficulty, (mission.completedDifficulty >= difficulty));
				
				// Hard currency takes precedence: a positive hardReward is shown and flagged as
				// hard, and otherwise softReward is shown.
				int rewardBonds = battleRef.hardReward > 0 ? battleRef.hardReward : battleRef.softReward;
				rewardPlate.SetContent(difficulty, mission.completedDifficulty, mission.isElite, battleRef.lootIds, rewardBonds, battleRef.hardReward > 0);
			}
			// The mission's star count picks the initially selected plate, clamped to the plate
			// range: with four plates, 2 selects the third plate and 6 selects the last.
			int completedIndex = mission.stars;
			completedIndex = Mathf.Clamp(completedIndex, 0, _rewardPlates.Count - 1);
			HandleRewardPlatePressed(_rewardPlates[completedIndex]);
		}
		else
		{
			SetTexture(storyImageBig, "Missions/" + mission.reference.rightImage);
			storyImageBig.gameObject.SetVisible(true);
		}
    }
	
	void UpdateLeftContent(Mission mission)
	{	
			plateBackground.SetVisible(false);
			storyImageSmallPlate.SetVisible(false);
			starsRequiredPlate.SetVisible(false);
			
			heroRequiredPlate.SetVisible(false);
			speedUpPlate.SetVisible(false);
			
			_updateTimer = false;
			
			TimerState state;
			// At most one status plate is shown, in this priority order: cooldown, missing stars,
			// required hero, and otherwise the small story image.
			bool isCooldown = IsCooldown(mission.timerId, out state);
			
			if (isCooldown)
			{
				plateBackground.SetVisible(true);
				speedUpPlate.SetVisible(true);
				
				_updateTimer = true;
			}
			else if (IsStarsRequired(mission))
			{
				plateBackground.SetVisible(true);
				starsRequiredPlate.SetVisible(true);

				int starsCollected = _app.coreCtx.missionManager.starsCollected;
				string restMissingStars = Strings.GetString("IDS_STARS_REQUIRED_PLATE_TEXT");
				// The localized format string receives the required count as {0} and the collected
				// count as {1}.
				starsRequiredText.Text = string.Format(restMissingStars, mission.starsRequired, starsCollected);

			}
			else if (!string.IsNullOrEmpty(mission.requiredHeroId))
			{
				plateBackground.SetVisible(true);
				heroRequiredPlate.SetVisible(true);
				
				ClassHeroRef heroRef = Reference.Find<ClassHeroRef>(mission.requiredHeroId);
				
				heroRequiredClass.Text = heroRef.name;
				// The portrait is created once and then reused, so later refreshes after a
				// cooldown or unlock don't add more portraits.
				if (_heroPortrait == null)
				{
					GameObject prefab = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "HeroesPortraits/HeroPortrait");
					prefab.transform.parent = heroRequiredPlate.transform;
					prefab.transform.localPosition = new Vector3(-213.5f, 0.0f, -1.5f);
					
										
					_heroPortrait = prefab.GetComponent<HeroPortraitStd>();
					_heroPortrait.SetContent(heroRef);
					_heroPortrait.selected = false;
				}
				
				// The player's heroes are searched for one whose reference id equals the required
				// hero id; a match hides the buy button and moves the labels to y -52.
				var heroList = _app.coreCtx.heroes.Get();

				var currClassHero = heroList.Find ( (Hero a) => { return a.GetHeroRef().id == mission.requiredHeroId; } );
				if (currClassHero != null)
				{
					// hero is actually bought
					heroRequiredLabels.transform.localPosition = new Vector3(0.0f, -52.0f, 0.0f);
					heroRequiredButton.gameObject.SetVisible (false);
				}
			}
			else
			{
				storyImageSmallPlate.SetVisible(true);
			}
	}

	void SetLeftContent(Mission mission)
	{
		// The status plate is hidden first and shown again only for heroic, story and elite
		// missions, so city and mine missions keep it hidden. Heroic missions keep their current
		// small image, because the texture is set only in the other branch.
		ShowMissionStatusPlate(mission, false);
		
		if (!string.IsNullOrEmpty(mission.requiredHeroId))
		{
			storyImageLabel.Text = Strings.GetString("Heroic Mission");
			ShowMissionStatusPlate(mission, true);
		}
		else
		{
			if (mission.isStory)
			{
				storyImageLabel.Text = Strings.GetString("Story Mission");
				ShowMissionStatusPlate(mission, true);
			}
			else if (mission.isElite)
				{
					storyImageLabel.Text = Strings.GetString("Elite Mission");
					ShowMissionStatusPlate(mission, true);
				}
			else if (mission.isCityMission)
			{
				storyImageLabel.Text = Strings.GetString("City Mission");
			}
			else if (mission.isMineMission)
			{
				storyImageLabel.Text = Strings.GetString("Mine Mission");

			}
			SetTexture (storyImageSmall, "Missions/" + mission.reference.leftImage);
		}
		
		// Title and description always come from the Easy, non-replay battle, whatever difficulty
		// is selected later.
		var battle =  mission.Battles(MissionDifficulty.Easy, false);
        descriptionText.Text = battle.description;
        missionTitle.Text = battle.title;

		UpdateLeftContent(mission);
		// Calling Update directly draws the countdown text now instead of waiting for the next
		// frame.
		Update();
	}
	
	void SetContent(Mission mission, Action<ResultAction, BattleInfo?> resultHandler)
	{
		SetCommonContent(resultHandler);
		
		// _mission must be assigned before SetRightContent, whose initial plate selection reads
		// it.
		_mission = mission;
		SetLeftContent(mission);
		SetRightContent(mission);
	}
	
	void ShowMissionStatusPlate( Mission mission, bool show )
	{
		// mission is read only when show is true; the battle path passes null together with false.
		// Showing the plate moves the description down to y -213.5, and hiding it restores y -140.
		missionStatusPlate.SetVisible(show);
		
		Vector3 descLocalPosition = descriptionText.transform.localPosition;
		if (show)
		{
			descLocalPosition.y = -213.5f;
			int stars = mission.stars;
			// Four stars fill the bar completely, so 2 stars give 0.5.
			starsBar.Value = stars*0.25f;
		}
		else
		{
			descLocalPosition.y = -140.0f;
		}
		
		descriptionText.transform.localPosition = descLocalPosition;
	}
  
	bool IsCooldown(string timerId, out TimerState state)
	{
		if (string.IsNullOrEmpty(timerId))
		{
			
			state = TimerState.NotPresent;
			return false;
		}
		
		bool timerExpired = false;
		state = _app.globalTimers.CheckTimer(timerId, out timerExpired);
		
		// A cooldown means the timer is present and not yet expired. An empty timerId means there
		// is no timer and therefore no cooldown.
		return ((!timerExpired) && (state == TimerState.Present));
	}
	
	void OnCloseButtonPressed()
	{
		_app.difficultySelectionShown = false;
		
		CloseDialog();
		LangUtils.InvokeEvent(_resultHandler, ResultAction.Close, null);
	}
	
	void OnStartButtonPressed()
	{
		if (_mission != null)
		{
			// While stars are missing, the Start button reads Unlock, so pressing it opens the
			// unlock dialog instead of starting a battle.
			if (IsStarsRequired(_mission))
			{
				OnStarsUnlockButtonPressed();
			}
			else
			{
				CloseDialog();
				_app.difficultySelectionShown = false;
				_app.startBattleShown = true;
				
				// The replay flag comes from the last plate selection: false for the difficulty
				// one step above the completed one, true at or below it.
				BattleInfo battle = _mission.GetEncounterInfo(_selectedDifficulty, _selectedReplay);

				LangUtils.InvokeEvent(_resultHandler, ResultAction.StartBattle, battle);	
			}
		}
		else
		{
			if (_battle.HasValue)
			{
				CloseDialog();
				LangUtils.InvokeEvent(_resultHandler, ResultAction.StartBattle, _battle.Value);
			}
		}
	}
	
    void OnStarsUnlockButtonPressed()
    {
		int starsCollected = _app.coreCtx.missionManager.starsCollected;
		
		StarsUnlockDialog dialog = StarsUnlockDialog.ShowDialog( _app, starsCollected, _mission.starsRequired );
		// After unlocking, the start button and left panel are refreshed, so Unlock becomes Start
		// or Replay and the stars plate is hidden.
		dialog.OnUnlocked += () =>
		{
			_mission.starsUnlockedManually = true;
			HandleRewardPlatePressed( _selectedRewardPlate );
			UpdateLeftContent( _mission );
		};
    }

	void OnSpeedUpButtonPressed()
	{
		GameAnalytics.LogFlurry_DUNGEON_SPEEDUP_TAP(_mission.id);
		SpeedUpDialog dialog = SpeedUpDialog.Show( _app, _mission.timerId );

		// Each speed-up purchase is logged with its time, price, currency and finished flag. This
		// dialog reacts to the change only when Update sees the cooldown end.
		dialog.OnPerformSpeedUp += (time, price, currency, finished) => 
		{
			GameAnalytics.LogFlurry_DUNGEON_SPEEDUP_BUY(_mission.id, time, price, currency, finished);
		};
	}

	void OnHeroRequiredButtonPressed()
	{
		if ( !string.IsNullOrEmpty ( _mission.requiredHeroId ) )
		{
			// Closes the dialog and reports BuyHero before switching to the Packs screen with the
			// required hero class preselected.
			CloseDialog ();
			LangUtils.InvokeEvent(_resultHandler, ResultAction.BuyHero, null);
			
			var newProfile = new UIContextStartUpProfile();
			newProfile.currentClassHeroId = _mission.requiredHeroId;
			newProfile.screenNameToStart = "Packs";
			_app.SwitchToUIScreenFromMap(newProfile);
		}
	}
	
	void HandleRewardPlatePressed(RewardPlate rewardPlate)
	{
		// Null arrives on the battle path and for city or mine missions, where no plates exist and
		// _selectedRewardPlate stays unset.
		if (rewardPlate == null)
		{
			return;
		}
		
		foreach (RewardPlate rp in _rewardPlates)
		{
			rp.selected = false;
		}
		rewardPlate.selected = true;
		_selectedDifficulty = rewardPlate.selfDifficulty;
		_selectedRewardPlate = rewardPlate;
		string diffName = GetDifficultyName(rewardPlate.selfDifficulty, rewardPlate.selfIsElite);
		
		// The number of steps above the completed difficulty decides the button. With
		// completedDifficulty at 0, a plate at 2 gives 2 (Locked, disabled), a plate at 1 gives 1
		// (Start, a new run), and a plate at 0 gives 0 (Replay).
		int diffValue = (int)rewardPlate.selfDifficulty - (int)_mission.completedDifficulty;
		if (diffValue > 1)
		{
			startButton.Text = Strings.GetString("Locked") + '\n' + diffName;
			startButton.SetControlState(UIButton.CONTROL_STATE.DISABLED, true);
			startButton.spriteText.SetColor(new Color(0.7f, 0.7f, 0.7f, 1.0f));
		}
		else
		{
			TimerState state;
			bool isCooldown = IsCooldown(_mission.timerId, out state);
			
			if (isCooldown)
			{
				startButton.Text = Strings.GetString("On Cooldown");
				startButton.SetControlState(UIButton.CONTROL_STATE.DISABLED, true);
				startButton.spriteText.SetColor(new Color(0.7f, 0.7f, 0.7f, 1.0f));
			}
			else
			{
				if (IsStarsRequired(_mission))
				{
					startButton.Text = Strings.GetString("Unlock");
				}
				else
				{
					if (diffValue >= 1)
					{
						startButton.Text = Strings.GetString("Start") + '\n' + diffName;
						_selectedReplay = false;
					}
					else
					{
						startButton.Text = Strings.GetString("Replay") + '\n' + diffName;
						_selectedReplay = true;
					}
				}
				// Unlock, Start and Replay all leave the button enabled; only Locked and On
				// Cooldown disable it and grey its text.
				startButton.SetControlState(UIButton.CONTROL_STATE.NORMAL, true);
				startButton.spriteText.SetColor(Color.white);
			}
		}
	}
	
	void Update()
	{
		// Escape acts as close, except during the tutorial or while the flag set by the mission
		// entry point is off.
		if (Input.GetKeyUp(KeyCode.Escape) && 
			(!_app.coreCtx.isTutorial) && (_app.difficultySelectionShown == true))
		{
			OnCloseButtonPressed();
		}

		// Only the mission path switches _updateTimer on, so _mission is non-null inside this
		// block.
		if (_updateTimer)
		{
			TimerState state;
			bool isCooldown = IsCooldown(_mission.timerId, out state);
			
			if (isCooldown)
			{
				TimeSpan timeLeft = _app.globalTimers.TimeLeft(_mission.timerId);
				if (_seconds != timeLeft.Seconds)
				{
					_seconds = timeLeft.Seconds;
					speedUpTimerText.Text = GlobalTimers.GetStringByTimeSpan(timeLeft, GlobalTimers.TimeFormat.DD_HH_MM_SS);
				}
			}
			else
			{
				// When the cooldown ends, an unavailable timer closes the dialog. Otherwise both
				// panels are refreshed, and UpdateLeftContent switches _updateTimer off unless a
				// new cooldown has started.
				if (state == TimerState.PresentButUnavailable)
				{
					CloseDialog();
				}
				else
				{
					HandleRewardPlatePressed(_selectedRewardPlate);
					UpdateLeftContent(_mission);	
				}
			}
		}
	}
}
