/*
 * Builds and runs the end-of-battle dialog for a victory or a defeat. ShowDialog instantiates the
 * prefab. Initialize hides it, fills the reward list and four party portraits, and queues every
 * reveal as a GameAction in one ActionSequence that is started at the end, so the parts appear one
 * after another. Button presses, Escape and the stay-or-leave answers are turned into a Result for
 * the caller's handler.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.Localization;

public class WinLoseDialog : AbstractClosableButtonsDialog
{
	/// <summary>
	/// Shows the win or lose title, chosen by the dialog's victory flag, together with the title
	/// text. It then plays the title object's curves and finishes only when they report completion.
	/// </summary>
	private class Action_AnimateTopRibbon : GameAction
	{
		WinLoseDialog _dialog;

		UIAnimationCurves _curves;

		public Action_AnimateTopRibbon(WinLoseDialog dialog)
		{
			_dialog = dialog;
		}

		public override void Start()
		{
			base.Start();
			if (_dialog.victory)
			{
				UnityUtils.SetVisible(_dialog.winTitle.gameObject, true);
			}
			else
			{
				UnityUtils.SetVisible(_dialog.loseTitle.gameObject, true);
			}
			UnityUtils.SetVisible(_dialog.titleText.gameObject, true);
			_curves = _dialog.titleObject.GetComponent<UIAnimationCurves>();
			_curves.OnFinish += OnFinished;
			_curves.Play();
		}

		private void OnFinished()
		{
			// Unsubscribing first keeps a later play of the same curves from finishing this action
			// again.
			_curves.OnFinish -= OnFinished;
			Finish();
		}
	}

	/// <summary>
	/// Calls Finish inside Start, so it adds no wait of its own to a sequence.
	/// </summary>
	private class Action_GenericSetVisible : GameAction
	{
		protected bool _visible;

		protected GameObject _targetObject;

		public Action_GenericSetVisible(GameObject targetObject, bool visible)
		{
			_targetObject = targetObject;
			_visible = visible;
		}

		public override void Start()
		{
			base.Start();
			UnityUtils.SetVisible(_targetObject, _visible);
			Finish();
		}
	}

	/// <summary>
	/// With sampleOnCreate, the curves are collected and posed at time 0 while the sequence is
	/// being built, so the object shows its first frame before its turn; otherwise collection waits
	/// until Start. With showOnStart, the object is made visible when its turn begins.
	/// </summary>
	private class Action_GenericCurves : GameAction
	{
		protected UIAnimationCurves _curves;

		protected bool _sampleOnCreate;

		protected bool _showOnStart;

		public Action_GenericCurves(GameObject curvedObject, bool sampleOnCreate, bool showOnStart)
		{
			_curves = curvedObject.GetComponent<UIAnimationCurves>();
			_sampleOnCreate = sampleOnCreate;
			_showOnStart = showOnStart;
			if (sampleOnCreate)
			{
				_curves.CollectElements();
				_curves.Sample(0f);
			}
		}

		public override void Start()
		{
			base.Start();
			if (_showOnStart)
			{
				UnityUtils.SetVisible(_curves.gameObject, true);
			}
			if (!_sampleOnCreate)
			{
				_curves.CollectElements();
			}
			_curves.OnFinish += OnFinished;
			_curves.Play();
		}

		protected void OnFinished()
		{
			_curves.OnFinish -= OnFinished;
			Finish();
		}
	}

	/// <summary>
	/// Scrolls the reward list with smoothstep easing so that the item at _index comes into view.
	/// </summary>
	private class Action_AnimateScrollListTo : CraftingDialog.Action_Updatable
	{
		UIScrollList _list;

		float _positionEnd;

		float _positionStart;

		float _duration;

		int _index;

		public Action_AnimateScrollListTo(App app, UIScrollList list, int index)
			: base(app)
		{
			_list = list;
			_index = index;
		}

		public override void Start()
		{
			base.Start();
			_positionStart = _list.ScrollPosition;
			float scrollLengthInPixels = RewardItemsScrollList.TotalScrollListWidth(_list);
			float pixelsBeforeItem = RewardItemsScrollList.ScrollListWidthAfterItem(_list, _index);
			float visibleRelativePixelsToScroll = pixelsBeforeItem - _list.viewableArea.x;
			float scrollViewLengthInPixels = scrollLengthInPixels - _list.viewableArea.x;
			// The end position is a fraction of the scrollable range. A total width of 1000, a
			// viewable width of 400 and 700 reported for the item give 300 / 600 = 0.5. From
			// position 0 the duration is 0.5 * 600 / 600 = 0.5, a rate of 600 pixels per unit of
			// _time.
			_positionEnd = visibleRelativePixelsToScroll / scrollViewLengthInPixels;
			_duration = (_positionEnd - _positionStart) * scrollViewLengthInPixels / 600f;
			// If the item lies within the first viewable width, the action ends at once without
			// scrolling.
			if (visibleRelativePixelsToScroll <= 0f)
			{
				Done();
			}
		}

		protected override void OnUpdate()
		{
			// _time comes from the base class. Once the duration is reached, the list snaps to the
			// exact end position.
			float t = _time / _duration;
			float newPosition = Mathf.SmoothStep(_positionStart, _positionEnd, t);
			_list.ScrollListTo(newPosition);
			if (_time >= _duration)
			{
				_list.ScrollListTo(_positionEnd);
				Done();
			}
		}
	}

	private class Action_AnimateRewardObject : GameAction
	{
		UIAnimationCurves _curves;

		/// <summary>
		/// The alpha curve is added and sampled at 0 in the constructor, so each queued reward
		/// stays transparent until its turn. The 0.5-to-1 scale curves are added only when the
		/// action starts, and both kinds of curve end at 0.3.
		/// </summary>
		public Action_AnimateRewardObject(GameObject rewardObject)
		{
			_curves = rewardObject.AddComponent<UIAnimationCurves>();
			_curves.AnimateColorA = true;
			_curves.AnimateColorChildren = true;
			_curves.ColorA = new AnimationCurve(new Keyframe(0f, 0f, 0f, 0f), new Keyframe(0.3f, 1f, 0f, 0f));
			_curves.CalculateAnimationTime();
			_curves.CollectElements();
			_curves.Sample(0f);
		}

		public override void Start()
		{
			base.Start();
			_curves.AnimateScaleX = true;
			_curves.ScaleX = new AnimationCurve(new Keyframe(0f, 0.5f, 0f, 0f), new Keyframe(0.3f, 1f, 0f, 0f));
			_curves.AnimateScaleY = true;
			_curves.ScaleY = new AnimationCurve(new Keyframe(0f, 0.5f, 0f, 0f), new Keyframe(0.3f, 1f, 0f, 0f));
			_curves.OnFinish += OnFinished;
			_curves.Play();
		}

		protected void OnFinished()
		{
			_curves.OnFinish -= OnFinished;
			// Destroying the added component leaves the reward at its final values with no extra
			// component.
			UnityEngine.Object.Destroy(_curves);
			_curves = null;
			Finish();
		}
	}

	public enum Result
	{
		Close,
		Revive,
		Restart,
		GoToStore,
		BackToMap,
		GoToHeroes,
		GoToInventory
	}

	public Transform winTitle;

	public Transform loseTitle;

	public SpriteText titleText;

	public SpriteText statisticsLabel;

	public SpriteText rewardText;

	public SpriteText revivePrice;

	public UISpritesAlligner heroesAlligner;

	public RewardItemsScrollList rewardsList;

	public GameObject backgroundObject;

	public GameObject titleObject;

	public GameObject modalOverlayObject;

	public GameObject topModalOverlayObject;

	public GameObject partyHeroesObject;

	public GameObject rewardItemsObject;

	public GameObject backgroundElements;

	public UIAnimationCurves curvesRightButtonGlow;

	public GameObject softMoneyIcon;

	public GameObject hardMoneyIcon;

	private bool _victory;

	private Action<Result> _resultHandler;

	/// <summary>
	/// Read by Action_AnimateTopRibbon to choose which title to show.
	/// </summary>
	public bool victory
	{
		get
		{
			return _victory;
		}
	}

	protected override string GetPrefabName()
	{
		return "WinLoseDialog";
	}

	/// <summary>
	/// heroesResults must hold an entry for the id of every hero in the party, because Initialize
	/// looks each one up with the indexer, which throws on a missing key.
	/// </summary>
	public static WinLoseDialog ShowDialog(CoreContext coreContext, bool isMission, int percentComplete, Dictionary<string, HeroBattleResult> heroesResults, List<string> itemsRewards, Dictionary<string, int> currencyRewards, int moneySoftReward, int moneyHardReward, Action<Result> resultHandler)
	{
		WinLoseDialog dialog = AbstractDialog.ShowDialog(coreContext.app, "WinLoseDialog") as WinLoseDialog;
		dialog.Initialize(isMission, percentComplete, heroesResults, itemsRewards, currencyRewards, moneySoftReward, moneyHardReward, resultHandler);
		return dialog;
	}

	private void Initialize(bool isMission, int percentComplete, Dictionary<string, HeroBattleResult> heroesResults, List<string> itemsRewards, Dictionary<string, int> currencyRewards, int moneySoftReward, int moneyHardReward, Action<Result> resultHandler)
	{
		// Here the close button only reports Result.Close to the handler.
		closeButton.OnButtonPressed += FinishDialog;
		_resultHandler = resultHandler;
		// Any percentComplete of 100 or more counts as a victory; anything below gets the defeat
		// layout.
		_victory = (percentComplete >= 100f);
		// The whole dialog starts hidden, and the queued actions reveal each part in turn.
		UnityUtils.SetVisible(base.gameObject, false);
		rewardsList.scrollList.gameObject.layer = UIContext.UI_LAYER_ID;
		ActionSequence prepareSequence = new ActionSequence();
		// The top overlay is shown first and is hidden again near the end of the sequence, after
		// all the reveals.
		prepareSequence.Add(new Action_GenericSetVisible(topModalOverlayObject, true));
		prepareSequence.Add(new ActionWait1Frame());
		prepareSequence.Add(new ActionAccord(new Action_GenericCurves(modalOverlayObject, false, true), new Action_GenericCurves(backgroundObject, false, true)));
		prepareSequence.Add(new Action_GenericSetVisible(backgroundElements, true));
		prepareSequence.Add(new Action_AnimateTopRibbon(this));
		prepareSequence.Add(new Action_GenericCurves(rewardItemsObject, false, true));
		// A soft reward of zero still gets an entry, whereas the hard reward must be positive.
		if (moneySoftReward >= 0)
		{
			GameObject softMoneyPrefab = MoneyItem.CreateSC();
			softMoneyPrefab.GetComponent<MoneyItem>().SetQuantity(moneySoftReward);
			// Count is read before AddItem, so it is the slot the item added just after takes.
			prepareSequence.Add(new Action_AnimateScrollListTo(_app, rewardsList.scrollList, rewardsList.scrollList.Count));
			prepareSequence.Add(new Action_AnimateRewardObject(softMoneyPrefab));
			rewardsList.AddItem(softMoneyPrefab);
		}
		if (moneyHardReward > 0)
		{
			GameObject hardMoneyPrefab = MoneyItem.CreateHC();
			hardMoneyPrefab.GetComponent<MoneyItem>().SetQuantity(moneyHardReward);
			prepareSequence.Add(new Action_AnimateScrollListTo(_app, rewardsList.scrollList, rewardsList.scrollList.Count));
			prepareSequence.Add(new Action_AnimateRewardObject(hardMoneyPrefab));
			rewardsList.AddItem(hardMoneyPrefab);
		}
		foreach (KeyValuePair<string, int> currencyReward in currencyRewards)
		{
			CurrencyRef currencyRef = Reference.Find<CurrencyRef>(currencyReward.Key);
			// Currencies whose id does not resolve are skipped and get no view or animation.
			if (!(currencyRef == null))
			{
				GameObject go = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "CurrencyViewSimple");
				CurrencyViewSimple currencyView = go.GetComponent<CurrencyViewSimple>();
				currencyView.SetCurrency(currencyRef, currencyReward.Value);
				prepareSequence.Add(new Action_AnimateScrollListTo(_app, rewardsList.scrollList, rewardsList.scrollList.Count));
				prepareSequence.Add(new Action_AnimateRewardObject(go));
				rewardsList.AddItem(go);
			}
		}
		foreach (string itemReward in itemsRewards)
		{
			GameObject iobj = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "ItemView");
			ItemView iobjView = iobj.GetComponent<ItemView>();
			iobjView.SetItem(Reference.Find<ItemRef>(itemReward));
			prepareSequence.Add(new Action_AnimateScrollListTo(_app, rewardsList.scrollList, rewardsList.scrollList.Count));
			prepareSequence.Add(new Action_AnimateRewardObject(iobj));
			rewardsList.AddItem(iobj);
		}
		// The items are lined up once, after all of them have been added.
		rewardsList.LineUpItems();
		if (isMission)
		{
			statisticsLabel.Text = Strings.GetString("Mission Statistics");
		}
		else
		{
			statisticsLabel.Text = Strings.GetString("Battle Statistics");
		}
		prepareSequence.Add(new Action_GenericCurves(partyHeroesObject, false, true));
		// aaPortrait and saPortrait are queued while still empty and filled by the loop below,
		// which works because nothing runs until prepareSequence.Start. aaPortrait runs every
		// slot's delay and appear animation together; saPortrait then plays the death and XP
		// animations one hero at a time.
		ActionAccord aaPortrait = new ActionAccord();
		prepareSequence.Add(aaPortrait);
		ActionSequence saPortrait = new ActionSequence();
		prepareSequence.Add(saPortrait);
		bool SomeoneReadyToTrain = false;
		curvesRightButtonGlow.CollectElements();
		// The glow is posed at its start here and played only from the callback queued further
		// down.
		curvesRightButtonGlow.SetRelativeTime(0f);
		var heroes = _app.coreCtx.heroesInPartyDictionary;
		// The party is read from keys -1 to -4, so four slots are always shown; a missing key gets
		// a portrait with null content.
		for (int partyIndex = -1; partyIndex >= -4; partyIndex--)
		{
			int index = partyIndex;
			GameObject iconPrefab = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "HeroesPortraits/HeroXpPortrait");
			HeroXpPortrait iconView = iconPrefab.GetComponent<HeroXpPortrait>();
			ActionSequence saPartyMember = new ActionSequence();
			saPartyMember.Add(new CraftingDialog.Action_RealtimeDelay(_app, UnityEngine.Random.Range(0f, 0.35f)));
			saPartyMember.Add(new HeroXpPortrait.Action_AnimatePortraitAppear(iconView));
			if (heroes.ContainsKey(index))
			{
				ClassHeroRef hero = heroes[index].GetHeroRef();
				HeroBattleResult heroResult = heroesResults[hero.id];
				iconView.SetContent(_app, hero, heroResult);
				// A dead hero only plays its death animation. A living hero fills XP only if it
				// did not already need training and was not at maximum level, and it gets the
				// training-available steps when the battle brought it to NEED.
				if (heroResult.dead)
				{
					saPortrait.Add(new HeroXpPortrait.Action_AnimateDeath(iconView));
				}
				else if (heroResult.oldTrainingState != Hero.TrainingState.NEED && !heroResult.oldMaximumLevel)
				{
					saPartyMember.Add(new HeroXpPortrait.Action_AnimateXpAppear(iconView, heroResult));
					saPortrait.Add(new HeroXpPortrait.Action_AnimateXpFill(_app, iconView, heroResult));
					if (heroResult.newTrainingState == Hero.TrainingState.NEED)
					{
						saPortrait.Add(new HeroXpPortrait.Action_AnimateXpComplete(_app, iconView));
						saPortrait.Add(new HeroXpPortrait.Action_AnimateXpProgressDisappear(iconView));
						saPortrait.Add(new HeroXpPortrait.Action_AnimateTrainingAvailable(iconView, heroResult));
					}
				}
				if (!SomeoneReadyToTrain)
				{
					// True if any party hero, dead ones included, needed training before or after
					// the battle; it decides whether the right button glow plays.
					SomeoneReadyToTrain = (heroResult.oldTrainingState == Hero.TrainingState.NEED || heroResult.newTrainingState == Hero.TrainingState.NEED);
				}
			}
			else
			{
				iconView.SetContent(_app, null, null);
			}
			heroesAlligner.AddSprite(iconPrefab.GetComponent<PackedSprite>());
			aaPortrait.Add(saPartyMember);
		}
		buttons[0].buttonTitle = Strings.GetString("Store");
		buttons[1].buttonTitle = Strings.GetString("Inventory");
		if (_victory)
		{
			buttons[2].buttonTitle = Strings.GetString("Heroes");
			UnityUtils.SetVisible(buttons[0].gameObject, true);
			// On a victory, buttons[0] was made visible above and its curves are sampled at
			// creation, so it sits at its first frame instead of popping in. The close button and
			// the other buttons animate together, buttons[1] and buttons[2] after a random delay
			// of 0.15 to 0.35.
			ActionSequence ssPortraitOnFinished = new ActionSequence(new CraftingDialog.Action_RealtimeDelay(_app, UnityEngine.Random.Range(0.15f, 0.35f)), new Action_GenericCurves(buttons[2].gameObject, false, true));
			prepareSequence.Add(new ActionAccord(new Action_GenericCurves(closeButton.gameObject, false, true), new Action_GenericCurves(buttons[0].gameObject, true, false), new ActionSequence(new CraftingDialog.Action_RealtimeDelay(_app, UnityEngine.Random.Range(0.15f, 0.35f)), new Action_GenericCurves(buttons[1].gameObject, false, true)), ssPortraitOnFinished));
			if (SomeoneReadyToTrain)
			{
				prepareSequence.Add(new Action_CallCompleteOnTerminate(delegate
				{
					curvesRightButtonGlow.Play();
				}));
			}
			titleText.Text = Strings.GetString("Mission Accomplished!");
			rewardText.Text = Strings.GetString("Your Rewards");
		}
		else
		{
			buttons[2].buttonTitle = Strings.GetString("Restart");
			UnityUtils.SetVisible(buttons[3].gameObject, true);
			prepareSequence.Add(new ActionAccord(new ActionSequence(new CraftingDialog.Action_RealtimeDelay(_app, UnityEngine.Random.Range(0.15f, 0.35f)), new Action_GenericCurves(buttons[1].gameObject, false, true)), new ActionSequence(new CraftingDialog.Action_RealtimeDelay(_app, UnityEngine.Random.Range(0.15f, 0.35f)), new Action_GenericCurves(buttons[2].gameObject, false, true)), new Action_GenericCurves(buttons[3].gameObject, true, false), new Action_GenericCurves(closeButton.gameObject, false, true)));
			if (isMission)
			{
				titleText.Text = percentComplete + "% " + Strings.GetString("Complete");
			}
			else
			{
				titleText.Text = Strings.GetString("Defeat!");
			}
			rewardText.Text = Strings.GetString("You will lose this items");
			int revivePriceAmount = _app.dungeonCtx.GetPartyReviveHardPriceForCurrentBattle();
			MonoUtils.MoneyIcon("hard", softMoneyIcon, hardMoneyIcon);
			revivePrice.Text = revivePriceAmount.ToString();
			// Centres the price text on x = 40; a text width of 30, for example, puts it at 25.
			float shift = 40f - revivePrice.TotalWidth / 2f;
			Vector3 oldPosition = revivePrice.transform.localPosition;
			revivePrice.transform.localPosition = new Vector3(shift, oldPosition.y, oldPosition.z);
		}
		// During the stage-four tutorial, the UI is locked until buttons[1] is clicked. After the
		// overlay hides, a finger points at that button, and pressing it terminates the finger.
		if (_app.coreCtx.tutorial != null && _app.coreCtx.tutorial.stageCompleted == Tutorial.Stage.STAGE_4_DUNGEON)
		{
			prepareSequence.Add(new ActionCall(delegate
			{
				ButtonProcessor.SetUILockUntilClick(new List<ButtonProcessor>
				{
					buttons[1].GetComponent<ButtonProcessor>()
				});
			}));
		}
		prepareSequence.Add(new Action_GenericSetVisible(topModalOverlayObject, false));
		if (_app.coreCtx.tutorial != null && _app.coreCtx.tutorial.stageCompleted == Tutorial.Stage.STAGE_4_DUNGEON)
		{
			ActionTutorialFinger.Params tfParams = new ActionTutorialFinger.Params(_app.uiCamera, buttons[1].transform.position);
			tfParams.autoHide = true;
			tfParams.zShift = -20f;
			ActionTutorialFinger tf = new ActionTutorialFinger(_app, tfParams);
			buttons[1].GetComponent<ButtonProcessor>().OnButtonPressed += tf.Terminate;
			prepareSequence.Add(tf);
		}
		// Nothing animates until this call, so every Add above, including the filling of the
		// portrait containers, must come before it.
		prepareSequence.Start();
	}

	private void Update()
	{
		// Escape closes the dialog and reports Close unless a tutorial is running or a
		// stay-or-leave confirmation is open.
		if (Input.GetKeyUp(KeyCode.Escape) && !_app.coreCtx.isTutorial && !_app.stayOrLeaveDialogShown)
		{
			CloseDialog();
			FinishDialog();
		}
	}

	protected override void OnButtonPressed(string buttonID)
	{
		// ButtonPressed listeners hear of every press before the outcome logic runs.
		LangUtils.InvokeEvent(ButtonPressed, buttonID);
		if (_victory)
		{
			// After a victory, any press, even one with an unmatched ID, clears inCombat.
			_app.inCombat = false;
			if (buttonID == "LeftBtn")
			{
				LangUtils.InvokeEvent(_resultHandler, Result.GoToInventory);
				CloseDialog();
				return;
			}
			if (buttonID == "MiddleBtn")
			{
				LangUtils.InvokeEvent(_resultHandler, Result.GoToStore);
				CloseDialog();
				return;
			}
			if (buttonID == "RightBtn")
			{
				LangUtils.InvokeEvent(_resultHandler, Result.GoToHeroes);
				CloseDialog();
				return;
			}
		}
		else
		{
			if (buttonID == "LeftBtn")
			{
				// On a defeat, leaving for the inventory or restarting first asks for
				// confirmation; the handlers below act only on "leave".
				StandardDialog.ShowStayLeaveDialog(_app).ButtonPressed += Handle_InventoryLeaveStay;
				return;
			}
			if (buttonID == "RightBtn")
			{
				StandardDialog.ShowStayLeaveDialog(_app).ButtonPressed += Handle_RestartLeaveStay;
				return;
			}
			if (buttonID == "ReviveNow")
			{
				int priceAmount = _app.dungeonCtx.GetPartyReviveHardPriceForCurrentBattle();
				// The revive is applied only if CanBuyDialog approves the price. The save flag is
				// set before the revive and the analytics call, then Revive is reported and the
				// dialog closes.
				if (StandardDialog.CanBuyDialog(_app, true, priceAmount, "Revive Price"))
				{
					_app.saveFlags.Set(SaveManager.SaveType.Core);
					_app.dungeonCtx.RevivePerformed();
					GameAnalytics.LogFlurry_DUNGEON_REVIVE_USED(_app.dungeonCtx, priceAmount, "hard");
					LangUtils.InvokeEvent(_resultHandler, Result.Revive);
					CloseDialog();
				}
				return;
			}
		}
	}

	/// <summary>
	/// Reports Close without calling CloseDialog, so callers that need the dialog gone, such as
	/// Update, close it themselves.
	/// </summary>
	private void FinishDialog()
	{
		LangUtils.InvokeEvent(_resultHandler, Result.Close);
	}

	private void Handle_InventoryLeaveStay(string buttonID)
	{
		if (buttonID == "leave")
		{
			_app.inCombat = false;
			LangUtils.InvokeEvent(_resultHandler, Result.GoToInventory);
			CloseDialog();
		}
		// The flag is cleared for both "leave" and "stay", so that Escape is handled again in
		// Update.
		_app.stayOrLeaveDialogShown = false;
	}

	private void Handle_RestartLeaveStay(string buttonID)
	{
		if (buttonID == "leave")
		{
			_app.inCombat = false;
			LangUtils.InvokeEvent(_resultHandler, Result.Restart);
			CloseDialog();
		}
		_app.stayOrLeaveDialogShown = false;
	}
}
