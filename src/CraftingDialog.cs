/*
 * Runs an item-upgrade dialog. It shows the current item, a preview of the item one level higher,
 * and one CurrencyView per reagent the upgrade consumes, with a "hard" button and a "soft" button.
 * SetContent builds the dialog from core.upgradeRefs and the item's rarity. It also sums the hard
 * price, including the cost of buying any missing reagents, and tracks those reagents in
 * _currencyNeeded. OnButtonPressed charges the player through StandardDialog.CanBuyDialog, then
 * TryUpgradeItem deducts the reagents and starts a chain of nested GameAction animations. Those
 * animations call back into SetContent to refresh the dialog, and the tutorial path chains button
 * handlers to guide the first purchase and upgrade.
 */
using System;
using System.Collections.Generic;
using Debug=AOP.Debug;
using UnityEngine;
using Zenmetor.Localization;

public class CraftingDialog : AbstractClosableButtonsDialog
{
	public SpriteText notEnoghResourceText;
	public Transform oldItemLeftPlaceholder;
	public Transform oldItemMiddlePlaceholder;
	
	public ItemCraftElement oldItemView;
	public ItemCraftElement newItemView;
	public UISpritesAlligner componentsAlligner;
	public UIProgressBar oldItemUpgradeMeter;
	public UIButton upgradeOverlayButton;
	public PackedSprite upgradeOverlay;
	public SpriteText upgradeResultText;
	public PackedSprite upgradeStar;
	public ItemCraftElement oldItemDrop;
	
	public GameObject bottom;
	public GameObject maxUpgradeText;
	public GameObject upgradeArrow;
	
	private ItemUpgradeRef _upgradeRef;
	/// <summary>
	/// Maps each reagent the player lacks to the number of purchase units (each unit is
	/// currencyRef.multiplier of it) still to buy. The entries are added to the hard price and
	/// bought automatically when the hard button succeeds.
	/// </summary>
	private Dictionary<CurrencyRef, int> _currencyNeeded = new Dictionary<CurrencyRef, int>();
	private Item _currentItem;
	
	/// <summary>
	/// Set after the first tutorial run so that later SetContent calls, made by the animation
	/// actions, do not restart the tutorial.
	/// </summary>
	private bool _tutorialPassed = false;
	
	protected override string GetPrefabName()
	{
		return "CraftingDialog";
	}
	
	/// <summary>
	/// Opens the prefab and fills it in reagent mode. It then hides the overlay, result text, star
	/// and drop element, which only the upgrade animations reveal later. _currentItem is assigned
	/// after SetContent; the purchase and button handlers read it, but SetContent does not.
	/// </summary>
	public static CraftingDialog ShowDialog(App app, Item itemToUpgrade)
	{
		CraftingDialog dialog = AbstractDialog.ShowDialog(app, "CraftingDialog") as CraftingDialog;
		dialog.SetContent(itemToUpgrade, app.coreCtx, true);
		
		UnityUtils.SetVisible(dialog.upgradeOverlayButton.gameObject, false);
		UnityUtils.SetVisible(dialog.upgradeResultText.gameObject, false);
		UnityUtils.SetVisible(dialog.upgradeStar.gameObject, false);
		UnityUtils.SetVisible(dialog.oldItemDrop.gameObject, false);
		
		dialog._currentItem = itemToUpgrade;
		
		return dialog;
	}
	
	/// <summary>
	/// Rebuilds the dialog for itemToUpgrade. The aligner is reset in every case, but reagent
	/// views, prices and the soft-button check are only built when currencies is true. The
	/// animation actions pass false to refresh only the item views and meter between steps.
	/// </summary>
	public void SetContent(Item itemToUpgrade, CoreContext core, bool currencies)
	{
		componentsAlligner.Reset();
		
		// Old item
		MetaItem.Profile itemProfile = new MetaItem.Profile();
		itemProfile.itemRef	= Reference.Find<ItemRef>(itemToUpgrade.refId);
		itemProfile.item	= itemToUpgrade;
		
		MetaItem itemMeta = new MetaItem(itemProfile, core);
		
		oldItemView.SetItem(itemMeta);
		
		// Progress bar
		oldItemUpgradeMeter.Value = ((float)(int)itemToUpgrade.upgrade) / ((float)core.upgradeRefs.Count);
		
		// Move view to correct placeholder
		if (itemToUpgrade.upgrade >= core.upgradeRefs.Count)
		{
			// Reached when the level is at least upgradeRefs.Count, so the meter reads 1, for
			// example 5 of 5. No preview, reagents or prices are built.
			maxUpgradeText.SetActiveRecursively(true);
			bottom.SetActiveRecursively(false);
			UnityUtils.SetVisible(upgradeArrow, false);
			
			if (currencies)
			{
				// A fresh max-level dialog centres the item. A refresh with currencies false
				// leaves it on the left, so Action_MaximumUpgrade can slide it from the left
				// placeholder to the middle.
				oldItemView.transform.parent = oldItemMiddlePlaceholder.transform;
				oldItemView.transform.localPosition = Vector3.zero;
			}
			else
			{
				oldItemView.transform.parent = oldItemLeftPlaceholder.transform;
				oldItemView.transform.localPosition = Vector3.zero;
			}
		}
		else
		{
			maxUpgradeText.SetActiveRecursively(false);
			bottom.SetActiveRecursively(true);
			UnityUtils.SetVisible(upgradeArrow, true);
			
			oldItemView.transform.parent = oldItemLeftPlaceholder.transform;
			oldItemView.transform.localPosition = Vector3.zero;
			
			// New item
			Item itemUpgraded = new Item(itemToUpgrade);
			// Only this separately constructed Item is upgraded here, for the preview. The
			// dialog's own item is upgraded in TryUpgradeItem.
			itemUpgraded.Upgrade(core);
			
			MetaItem.Profile newItemProfile = new MetaItem.Profile();
			newItemProfile.itemRef	= itemProfile.itemRef;
			newItemProfile.item		= itemUpgraded;
			
			MetaItem newItemMeta = new MetaItem(newItemProfile, core);
			
			// The preview view receives both the upgraded and the original meta item.
			newItemView.SetItem(newItemMeta, itemMeta);
			
			if (currencies)
			{
				// The current level is the index, so a level-0 item uses upgradeRefs[0]. This
				// branch only runs when the level is below Count.
				_upgradeRef = core.upgradeRefs[(int)oldItemView.metaItem.item.upgrade];
				if (_upgradeRef == null)
				{
					// Returning here also skips the tutorial check at the end.
					return;
				}
				
				// Currencies
				_currencyNeeded.Clear();
				
				// Rarity indexes the parallel arrays hardPrices, softPrices, softProbabilities and
				// currencies on the upgrade ref. The preview shares its itemRef with the original,
				// so it has the same rarity.
				int rarity = (int)itemUpgraded.GetReference().rarity;
				// Starts at the base hard price and grows by the cost of each reagent the player
				// is short of.
				int price = _upgradeRef.hardPrices[rarity];
				foreach(PlayerData.Currency currency in _upgradeRef.currencies[rarity])
				{
					GameObject currencyView = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "CurrencyView");
					CurrencyView view = currencyView.GetComponent<CurrencyView>();
					
					view.SetContent(_app, currency);
					// Every rebuild creates new views and subscribes them to the purchase events,
					// so reagent purchases update the soft button and the hard price.
					view.OnCurrencyPurchased += Handle_CurrencyPurchased;
					view.OnCurrencyPurchaseAttempt += Handle_CurrencyPurchaseAttempt;
					componentsAlligner.AddSprite(view.GetComponent<SimpleSprite>());
					
					CurrencyRef currencyRef	= Reference.Find<CurrencyRef>(currency.refId);
					
					int playerCurrency = _app.coreCtx.player.GetCurrency(currencyRef.id);
					int currencyAmount = (int)currency.amount;
					
					// Only shortfalls count; a reagent the player already has enough of adds
					// nothing to the price or to _currencyNeeded.
					if (currencyAmount > playerCurrency)
					{
						int price2 = 0;
						// Computes the ceiling of shortfall / multiplier. For example, need 7,
						// have 2 and multiplier 3 give a shortfall of 5, so 5/3+1 = 2 units. A
						// shortfall of 2 gives 1 unit, and a shortfall of 6 gives exactly 2.
						if (currencyAmount - playerCurrency < currencyRef.multiplier)
						{
							price2 = 1;
						}
						else if ((currencyAmount - playerCurrency) % currencyRef.multiplier == 0)
						{
							price2 = (currencyAmount - playerCurrency)/currencyRef.multiplier;
						}
						else
						{
							price2 = (currencyAmount - playerCurrency)/currencyRef.multiplier + 1;
						}
						price = price + price2 * currencyRef.price;
						// Stored so the hard purchase can add these units and so
						// Handle_CurrencyPurchased can recompute the price as units are bought.
						_currencyNeeded[currencyRef] = price2;
					}
				}
				
				CurrencyDialogButton hardButton = GetButton("hard").GetComponent<CurrencyDialogButton>();
				hardButton.SetPrice(price);
				// The hard upgrade always succeeds; the soft one uses the per-rarity probability.
				hardButton.SetProbability(100);
				
				CurrencyDialogButton softButton = GetButton("soft").GetComponent<CurrencyDialogButton>();
				softButton.SetPrice(_upgradeRef.softPrices[rarity]);
				softButton.SetProbability(_upgradeRef.softProbabilities[rarity]);
				
				// Enables the soft button only if every reagent view reports enough.
				CheckResources();
			}	
		}
		
		// Runs at most once per dialog instance, because of _tutorialPassed.
		if (core.isTutorial && !_tutorialPassed)
		{
			BuyCurrencyTutorial();
			
			_tutorialPassed = true;
		}
	}
	
	/// <summary>
	/// Needs at least one reagent view, since it points at the buy button of the last one. It locks
	/// the UI until that button is pressed and shows a finger and a tip. Pressing the button ends
	/// both and chains to UpgradeBowTutorial.
	/// </summary>
	private void BuyCurrencyTutorial()
	{
		GameAnalytics.LogFlurry_TUTORIAL_ACTION(Tutorial.TutorialEvent._14_UPGRADE_TAP_INVENTORY);
		
		SpriteRoot currencyView = componentsAlligner.sprites[componentsAlligner.sprites.Count-1];
		ButtonProcessor processor = currencyView.GetComponent<CurrencyView>().buyButton;
		
		processor.SetUILockUntilClick();
		
		ActionTutorialFinger.Params fingerParams = new ActionTutorialFinger.Params(
			_app.uiCamera, 
			processor.transform.position
			);
		fingerParams.zShift = -20;
		ActionTutorialFinger finger = new ActionTutorialFinger(_app, fingerParams);
		
		ShowTipAction.Profile profile = new ShowTipAction.Profile(_app.uiCamera);
		profile.title 		= Strings.GetString("TutorialBuyCurrency_title");
		profile.description = Strings.GetString("TutorialBuyCurrency_description");
		profile.hideOnTap	= true;
		
		ShowTipAction action = new ShowTipAction(_app, profile);
		processor.OnButtonPressed += finger.Terminate;
		processor.OnButtonPressed += action.Terminate;
		
		finger.Start();
		action.Start();
		
		// Subscribed last, and multicast handlers run in subscription order, so the finger and tip
		// terminate before the next tutorial step starts.
		processor.OnButtonPressed += UpgradeBowTutorial;
	}
	
	/// <summary>
	/// Repeats the guided-press pattern on the hard button. The tip appears immediately, while
	/// actionAfter resets Time.timeScale to 1 and waits two seconds before showing the finger.
	/// </summary>
	private void UpgradeBowTutorial()
	{
		GameAnalytics.LogFlurry_TUTORIAL_ACTION(Tutorial.TutorialEvent._15_ELEMENT_BUY);
		
		ButtonProcessor processor = GetButton("hard").GetComponent<ButtonProcessor>();
		processor.SetUILockUntilClick();
		ActionTutorialFinger.Params fingerParams = new ActionTutorialFinger.Params(
			_app.uiCamera, 
			processor.transform.position
			);
		fingerParams.zShift = -20;
		ActionTutorialFinger finger = new ActionTutorialFinger(_app, fingerParams);
		
		ShowTipAction.Profile profile = new ShowTipAction.Profile(_app.uiCamera);
		profile.title 		= Strings.GetString("TutorialUpgradeForHard_title");
		profile.description = Strings.GetString("TutorialUpgradeForHard_description");
		profile.hideOnTap	= true;
		profile.align		= TipWindow.Align.TOP;
		
		ShowTipAction action = new ShowTipAction(_app, profile);
		ActionSequence actionAfter = new ActionSequence(
			new ActionCall(() => { Time.timeScale = 1; }),
			new ActionDelaySec(2),
			finger
		);

		processor.OnButtonPressed += finger.Terminate;
		processor.OnButtonPressed += action.Terminate;

		actionAfter.Start();
		action.Start();
		
		// Pressing the hard button here grants the tutorial reward and completes the stage.
		processor.OnButtonPressed += SaveTutorialProgress;
	}
	
	private void SaveTutorialProgress()
	{
		// The reward currency and quantity come from the tutorial config. The Core save flag is
		// then set so the progress is stored.
		_app.coreCtx.player.AddMoney(_app.coreCtx.tutorial.GetCfg().upgradeRewardCurrency, _app.coreCtx.tutorial.GetCfg().upgradeRewardQuantity);
		_app.coreCtx.tutorial.CompleteStage();
		_app.saveFlags.Set(SaveManager.SaveType.Core);
	}
	
	/// <summary>
	/// Runs as the last step of the upgrade animation while the tutorial is active.
	/// </summary>
	private void FinishTutorial()
	{
		GameAnalytics.LogFlurry_TUTORIAL_ACTION(Tutorial.TutorialEvent._17_UPGRADE_ANIMATION_SUCCESS);
		CloseDialog();
		_app.NextTutorialStage();
	}
	
	/// <summary>
	/// Reruns the soft-button check, then counts one unit bought for this reagent. Once the stored
	/// count reaches 1 or less, the entry is removed. For example, with a base of 50 and 2 units at
	/// 10 the hard price is 70. After one purchase it drops to 60, and after another to 50.
	/// </summary>
	private void Handle_CurrencyPurchased(PlayerData.Currency currency, int price)
	{
		CheckResources();
		
		GameAnalytics.LogFlurry_UPGRADE_REAGENT_PURCHASE_SUCCESS(_currentItem, (int)_currentItem.upgrade, currency.refId, (int)currency.amount, price);
		
		CurrencyRef currencyRef = Reference.Find<CurrencyRef>(currency.refId);
		// Reagents the player already had enough of are not in the map and do not change the
		// price.
		if (_currencyNeeded.ContainsKey(currencyRef))
		{
			int itemsLeft = _currencyNeeded[currencyRef];
			if (itemsLeft <= 1)
			{
				_currencyNeeded.Remove(currencyRef);
			}
			else
			{
				_currencyNeeded[currencyRef] = itemsLeft - 1;
			}
		}
		
		int rarity = (int)_currentItem.GetReference().rarity;
		// Uses the same formula as OnButtonPressed, so the displayed hard price matches what will
		// be charged.
		int newPrice = _upgradeRef.hardPrices[rarity];
		foreach(KeyValuePair<CurrencyRef, int> pair in _currencyNeeded)
		{
			newPrice += pair.Key.price * pair.Value;
		}
		
		CurrencyDialogButton hardButton = GetButton("hard").GetComponent<CurrencyDialogButton>();
		hardButton.SetPrice(newPrice);
	}
	
	private void Handle_CurrencyPurchaseAttempt(PlayerData.Currency currency, int price)
	{
		GameAnalytics.LogFlurry_UPGRADE_REAGENT_PURCHASE_TAP(_currentItem, (int)_currentItem.upgrade, currency.refId, (int)currency.amount, price);
	}
	
	/// <summary>
	/// enough starts true and is ANDed over all views. With no reagent views the soft button is
	/// enabled and the warning text is cleared. Once enough is false, short-circuiting skips the
	/// remaining views' Enough calls.
	/// </summary>
	protected void CheckResources()
	{
		bool enough = true;
		foreach(SpriteRoot sprite in componentsAlligner.sprites)
		{
			CurrencyView view = sprite.GetComponent<CurrencyView>();
			enough = enough && view.Enough();
		}
		
		GetButton("soft").GetComponent<CurrencyDialogButton>().Enable(enough);
		
		notEnoghResourceText.Text = enough ? string.Empty : Zenmetor.Localization.Strings.GetString("Not enough resources");
	}
	
	/// <summary>
	/// Returns the world position of the centre of the meter slot at the meter's current value,
	/// measured from the meter's centre. For example, width 300 with 5 refs gives 60-wide slots. A
	/// Value of 0.4 gives 120+30 = 150, minus 150 = 0, which is the centre of the third slot. The
	/// meter is not refreshed until Action_PostUpgradeStar, so during the animation this is the
	/// slot just earned.
	/// </summary>
	private Vector3 GetStarPosition()
	{
		Vector3 starPosition = oldItemUpgradeMeter.transform.position;
		float singleValue = oldItemUpgradeMeter.width / _app.coreCtx.upgradeRefs.Count;
		float valueDelta = (oldItemUpgradeMeter.width * oldItemUpgradeMeter.Value) + singleValue / 2;
		valueDelta -= (oldItemUpgradeMeter.width/2);
		starPosition += new Vector3(valueDelta, 0, 0);
		
		return starPosition;
	}
	
	/// <summary>
	/// Builds the success animation as one ActionSequence. It fades the overlay in and spins the
	/// reagents. In parallel, it then flies the reagents to the star, shows the star, drops the new
	/// item and, unless at max, shows the result. Action_PostUpgradeStar then refreshes the dialog
	/// without reagents. At max the item slides to the middle; otherwise the sequence waits for a
	/// tap and rebuilds the reagents for the next level. The overlay is hidden at the end.
	/// </summary>
	private void StartUpgradeAnimation()
	{
		ActionSequence action = new ActionSequence();
		action.Add(new Action_ShowUpgradeOverlay(_app, upgradeOverlayButton, 0.35f, true));
		
		action.Add(new Action_AnimateCurrenciesRotate(_app, componentsAlligner, true));
		
		ActionAccord acc = new ActionAccord(
			new Action_MoveCurrenciesToStar(_app, componentsAlligner, 1, GetStarPosition()),
			new Action_AnimateUpgradeStar(_app, GetStarPosition(), upgradeStar),
			new Action_OldItemDropFromTop(_app, this, oldItemDrop)
		);
		// The item is already upgraded at this point, so reaching Count here means the maximum was
		// just reached.
		if (oldItemView.metaItem.item.upgrade < _app.coreCtx.upgradeRefs.Count)
		{
			acc.Add(new Action_AnimateResult(upgradeResultText, true));
		}
		action.Add(acc);
		
		action.Add(new Action_PostUpgradeStar(_app, this));
		
		if (oldItemView.metaItem.item.upgrade >= _app.coreCtx.upgradeRefs.Count)
		{
			action.Add(
				new ActionAccord(
					new Action_MaximumUpgrade(_app, this, 1),
					new Action_ShowUpgradeOverlay(_app, upgradeOverlayButton, 0.35f, false)
					)
				);
		}
		else
		{
			action.Add(new Action_WaitForTap(upgradeOverlayButton.GetComponent<ButtonProcessor>(), upgradeStar));
			action.Add(new Action_HideResult(upgradeResultText));
			action.Add(new ActionAccord(new ActionSequence(
				new Action_ShowCurrencies(_app, componentsAlligner, 0.25f, false),
				new Action_RenewCurrencies(_app, this), 
				new Action_ShowCurrencies(_app, componentsAlligner, 0.25f, true)
				),
				new Action_ShowUpgradeOverlay(_app, upgradeOverlayButton, 0.35f, false)
			));
		}
	
		action.Add(new ActionCall(() => { 
				UnityUtils.SetVisible(upgradeOverlayButton.gameObject, false);
			}));
		
		action.Add(new ActionCall(() => { 
				if (_app.coreCtx.isTutorial)
				{
					// In the tutorial, the dialog closes only after the whole animation has
					// played.
					FinishTutorial();
				}
			}));

		action.Start();
	}
	
	/// <summary>
	/// The failure path: reagents spin, crack and are replaced after a tap. It has no star, drop or
	/// meter change.
	/// </summary>
	private void StartBreakAnimation()
	{
		ActionSequence action = new ActionSequence();
		action.Add(new Action_ShowUpgradeOverlay(_app, upgradeOverlayButton, 0.35f, true));
		
		action.Add(new Action_AnimateCurrenciesRotate(_app, componentsAlligner, false));
		
		action.Add(new Action_BreakCurrencies(_app, componentsAlligner));
		
		action.Add(new Action_AnimateResult(upgradeResultText, false));

		action.Add(new Action_WaitForTap(upgradeOverlayButton.GetComponent<ButtonProcessor>(), upgradeStar));
		action.Add(new Action_HideResult(upgradeResultText));
			
		action.Add(new ActionAccord(new ActionSequence(
			new Action_ShowCurrencies(_app, componentsAlligner, 0.25f, false),
			new Action_RenewCurrencies(_app, this), 
			new Action_ShowCurrencies(_app, componentsAlligner, 0.25f, true)
		),
		new Action_ShowUpgradeOverlay(_app, upgradeOverlayButton, 0.35f, false)
		));
		
		action.Add(new ActionCall(() => { 
				UnityUtils.SetVisible(upgradeOverlayButton.gameObject, false);
			}));

		action.Start();
	}
	
	/// <summary>
	/// Deducts every reagent amount for the rarity whatever the outcome, then either upgrades and
	/// animates success or plays the break animation. In both cases the Core save flag is set.
	/// </summary>
	private void TryUpgradeItem(int rarity, bool goodProbability, int price, bool isHard)
	{
		foreach(PlayerData.Currency currency in _upgradeRef.currencies[rarity])
		{
			_app.coreCtx.player.AddCurrency(-(int)currency.amount, currency.refId);
		}
		
		GameAnalytics.LogFlurry_ITEM_UPGRADE_ATTEMPT(_currentItem, (int)_currentItem.upgrade, price, isHard, goodProbability);
		
		if (goodProbability)
		{
			// This upgrades the dialog's own item. The success animation and the later SetContent
			// calls read the new level from it.
			oldItemView.metaItem.item.Upgrade(_app.coreCtx);
			StartUpgradeAnimation();
			_app.socialHandler.ReportUpgradeItem((int)oldItemView.metaItem.item.upgrade, false);
		}
		else
		{
			StartBreakAnimation();
		}
		
		_app.saveFlags.Set(SaveManager.SaveType.Core);
	}
	
	protected sealed override void OnButtonPressed(string buttonID)
	{
		// Rarity comes from the item's reference, matching the index SetContent used for the
		// prices.
		int rarity = (int)_currentItem.GetReference().rarity;
		bool isHard = buttonID == "hard";
		
		GameAnalytics.LogFlurry_ITEM_UPGRADE_TAP(_currentItem, (int)_currentItem.upgrade, isHard ? _upgradeRef.hardPrices[rarity] : _upgradeRef.softPrices[rarity], isHard);
		
		if (_app.coreCtx.isTutorial)
		{
			GameAnalytics.LogFlurry_TUTORIAL_ACTION(Tutorial.TutorialEvent._16_UPGRADE_TAP);
		}
		
		if (isHard)
		{
			// Base hard price plus the cost of the missing reagent units, as shown on the button.
			int price = _upgradeRef.hardPrices[rarity];
			foreach(KeyValuePair<CurrencyRef, int> pair in _currencyNeeded)
			{
				price += pair.Key.price * pair.Value;
			}
			
			if (StandardDialog.CanBuyDialog(_app, true, price, _upgradeRef.id))
			{
				foreach(KeyValuePair<CurrencyRef, int> pair in _currencyNeeded)
				{
					// units × multiplier is at least the shortfall, so the deduction in
					// TryUpgradeItem does not leave the balance below zero. For example, a
					// shortfall of 5 with multiplier 3 adds 6 and leaves 1 after the deduction.
					_app.coreCtx.player.AddCurrency(pair.Key.multiplier * pair.Value, pair.Key.id);
				}
				_currencyNeeded.Clear();
				
				// Only the base hard price is passed for analytics; the reagent cost is not
				// included.
				TryUpgradeItem(rarity, true, _upgradeRef.hardPrices[rarity], true);
			}
		}
		
		// This is a separate if, but a "hard" press cannot match it because the ID differs.
		if (buttonID == "soft" && StandardDialog.CanBuyDialog(_app, false, _upgradeRef.softPrices[rarity], string.Empty))
		{
			// UnityEngine.Random.Range with int arguments returns 0 to 99. A probability of 30
			// succeeds on 30 of those 100 values, 100 always succeeds and 0 never does.
			bool success = _upgradeRef.softProbabilities[rarity] > UnityEngine.Random.Range(0, 100);
			TryUpgradeItem(rarity, success, _upgradeRef.softPrices[rarity], false);
		}
	}
	
	/// <summary>
	/// Base class for frame-driven actions. Start subscribes to the app's update event. Each frame
	/// computes _time as real seconds since Start, which Time.timeScale does not affect, and
	/// _deltaTime since the previous frame, then calls OnUpdate. Subclasses must call Done to
	/// unsubscribe and finish; otherwise they keep receiving updates.
	/// </summary>
	public class Action_Updatable : GameAction
	{
		protected App _app;
		protected float _startTime;
		protected float _time;
		protected float _deltaTime;
		protected float _lastTime; 
		
		public Action_Updatable(App app)
		{
			_app = app;
		}
		
		public override void Start()
		{
			base.Start();
			_startTime = Time.realtimeSinceStartup;
			_app.unityApplication.OnUpdate += OnUpdateAction;
			// Zeroing _lastTime makes the first _deltaTime equal to the first _time.
			_lastTime = 0;
		}
		
		private void OnUpdateAction()
		{
			_time = Time.realtimeSinceStartup - _startTime;
			_deltaTime = _time - _lastTime;
			OnUpdate();
			_lastTime = _time;
		}
		
		protected virtual void OnUpdate()
		{
		}
		
		protected void Done()
		{
			_app.unityApplication.OnUpdate -= OnUpdateAction;
			Finish();
		}
	}
	
	public class Action_RealtimeDelay : Action_Updatable
	{
		private float _delay;
		
		public Action_RealtimeDelay(App app, float delay) : base(app)
		{
			_delay = delay;
		}
		
		protected override void OnUpdate()
		{
			// Finishes on the first frame on which the real-time elapsed exceeds the delay.
			if (_time > _delay)
			{
				Done();
			}
		}
	}
	
	/// <summary>
	/// Fades the overlay alpha between 0 and 0.8 over the duration: upward when showing and
	/// downward when hiding. _color keeps its default RGB of zero, so only the alpha changes.
	/// </summary>
	private class Action_ShowUpgradeOverlay : Action_Updatable
	{
		private bool _show;
		private float _duration;
		private UIButton _overlayButton;
		private PackedSprite _overlay;
		private Color _color;
		
		public Action_ShowUpgradeOverlay(App app, UIButton overlayButton, float duration, bool show) : base(app)
		{
			_overlayButton	= overlayButton;
			_overlay		= _overlayButton.GetComponentInChildren<PackedSprite>();
			_duration		= duration;
			_show			= show;
		}
		
		public override void Start()
		{
			base.Start();
			// _time is still 0 at Start, so the alpha begins at 0 when showing and at 0.8 when
			// hiding.
			_color.a = GetAlpha();
			_overlay.SetColor(_color);
			// The button is made visible even when hiding; the callers hide it with a separate
			// ActionCall at the end.
			UnityUtils.SetVisible(_overlayButton.gameObject, true);
		}
		
		private float GetAlpha()
		{
			// For example, with a duration of 0.35 and 0.07 s elapsed, alpha is 0.2. That gives
			// 0.16 when showing and 0.64 when hiding.
			float alpha = Mathf.Clamp01(_time/_duration);
			if (!_show)
			{
				alpha = 1 - alpha;
			}
			return alpha*0.8f;
		}
		
		protected override void OnUpdate()
		{
			_color.a = GetAlpha();
			_overlay.SetColor(_color);
			
			if (_time >= _duration)
			{
				Done();
			}
		}
	}
	
	/// <summary>
	/// Moves the star to the target at Start, keeping its own z. After 0.8 s it shows the star and
	/// plays its curves, and the action finishes when they end. The 0.8 s matches
	/// Action_OldItemDropFromTop, which runs alongside it.
	/// </summary>
	private class Action_AnimateUpgradeStar : Action_Updatable
	{
		private Vector3 _target;
		private UIAnimationCurves _curves;
		private PackedSprite _upgradeStar;
		private bool _upgradeStarVisible;
		
		public Action_AnimateUpgradeStar(App app, Vector3 target, PackedSprite upgradeStar) : base(app)
		{
			_target = target;
			_upgradeStar = upgradeStar;
			_curves = upgradeStar.GetComponent<UIAnimationCurves>();
		}
		
		public override void Start()
		{
			base.Start();
			Vector3 starSamePosition = _upgradeStar.transform.position;
			_upgradeStar.transform.position = new Vector3(_target.x, _target.y, starSamePosition.z);
		}
		
		protected override void OnUpdate()
		{
			if (_time > 0.8f && !_upgradeStarVisible)
			{
				_curves.OnFinish += OnFinished;
				_curves.Play();
				UnityUtils.SetVisible(_upgradeStar.gameObject, true);
				_upgradeStarVisible = true;
			}
		}
		
		private void OnFinished()
		{
			_curves.OnFinish -= OnFinished;
			Done();
		}
	}
	
	/// <summary>
	/// Finishes immediately after hiding the drop and star and sampling the old item's curves at
	/// time 0 to reset its pose. It then refreshes the views and meter without rebuilding reagents,
	/// so the meter now shows the new level.
	/// </summary>
	private class Action_PostUpgradeStar : GameAction
	{
		private CraftingDialog _dialog;
		private App _app;
		
		public Action_PostUpgradeStar(App app, CraftingDialog dialog)
		{
			_dialog = dialog;
			_app = app;
		}
		
		public override void Start()
		{
			base.Start();
			UnityUtils.SetVisible(_dialog.oldItemDrop.gameObject, false);
			
			UnityUtils.SetVisible(_dialog.upgradeStar.gameObject, false);
			_dialog.oldItemView.GetComponentInChildren<UIAnimationCurves>().Sample(0);
			
			_dialog.SetContent(_dialog.oldItemView.metaItem.item, _app.coreCtx, false);
			
			Finish();
		}
		
	}
	
	/// <summary>
	/// For each reagent view, flies its background sprite from its current position to the target.
	/// The path runs through a midpoint raised by a random 100–200 units at key 0.6, with a random
	/// spin and a shrink. The price background shrinks to 0 by key 0.5. The keys are in seconds of
	/// elapsed time, and the caller passes a duration of 1, so the final keys coincide with the
	/// end.
	/// </summary>
	private class Action_MoveCurrenciesToStar : Action_Updatable
	{
		private UISpritesAlligner _aligner;
		
		private List<AnimationCurve> _curvesX = new List<AnimationCurve>();
		private List<AnimationCurve> _curvesY = new List<AnimationCurve>();
		private List<float> _finalRotation = new List<float>();
		private List<float> _startRotation = new List<float>();
		private AnimationCurve _curveScale = new AnimationCurve();
		private AnimationCurve _curveScaleBuy = new AnimationCurve();
		
		private List<Transform> _transforms = new List<Transform>();
		private List<Transform> _transformsBuy = new List<Transform>();
		
		private Vector3 _target;
		private float _duration;
		
		public Action_MoveCurrenciesToStar(App app, UISpritesAlligner aligner, float duration, Vector3 target) : base(app)
		{
			_target		= target;
			_aligner	= aligner;
			_duration	= duration;
		}
		
		private void SmoothTangents(AnimationCurve curve)
		{
			int length = curve.length;
			for (int c1 = 0; c1 < length; c1++)
			{
				// Weight 0 on every key gives smooth tangents, so the path bends through the
				// raised midpoint instead of forming a corner.
				curve.SmoothTangents(c1, 0);
			}
		}
		
		public override void Start()
		{
			base.Start();
			foreach(SpriteRoot sprite in _aligner.sprites)
			{
				CurrencyView backgroundSprite = sprite.GetComponent<CurrencyView>();
				// Setup transform
				Transform transform = backgroundSprite.backgroundSprite.transform;
				transform.localPosition += new Vector3(0, 0, -3);
				
				_transforms.Add(transform);
				_transformsBuy.Add(backgroundSprite.priceBackground.transform);
				// Setup curve
				AnimationCurve curveX = new AnimationCurve();
				AnimationCurve curveY = new AnimationCurve();
				
				// Start point
				curveX.AddKey(new Keyframe(0, transform.position.x));
				curveY.AddKey(new Keyframe(0, transform.position.y));
				
				// Center point
				curveX.AddKey(new Keyframe(0.6f, (transform.position.x + _target.x)*0.5f));
				curveY.AddKey(new Keyframe(0.6f, (transform.position.y + _target.y)*0.5f + UnityEngine.Random.Range(100f, 200f)));
				
				// End point
				curveX.AddKey(new Keyframe(1, _target.x));
				curveY.AddKey(new Keyframe(1, _target.y));
				
				SmoothTangents(curveX);
				SmoothTangents(curveY);
				
				_curvesX.Add(curveX);
				_curvesY.Add(curveY);
				
				// Rotation
				float finRot = UnityEngine.Random.Range(200f, 400f);
				// The int Range(0, 2) returns 0 or 1, which picks the spin direction.
				finRot *= UnityEngine.Random.Range(0, 2)==0? 1: -1;
				_finalRotation.Add(finRot);
				_startRotation.Add(transform.localRotation.eulerAngles.z);
			}
			
			_curveScale.AddKey(new Keyframe(0, 1));
			_curveScale.AddKey(new Keyframe(0.5f, 0.6f));
			_curveScale.AddKey(new Keyframe(1, 0.1f));
			
			SmoothTangents(_curveScale);
			
			_curveScaleBuy.AddKey(new Keyframe(0, 1));
			_curveScaleBuy.AddKey(new Keyframe(0.5f, 0));

			SmoothTangents(_curveScaleBuy);
			
			SoundManager.PlaySound("CraftingSuccessFly");
		}
		
		protected override void OnUpdate()
		{
			float delta = _time / _duration;
			
			int count = _curvesX.Count;
			for (int i = 0; i < count; i++)
			{
				var position = _transforms[i].position;
				position.x = _curvesX[i].Evaluate(_time);
				position.y = _curvesY[i].Evaluate(_time);
				_transforms[i].position = position;
				
				float scale = _curveScale.Evaluate(_time);
				
				_transforms[i].localScale = new Vector3(scale, scale, 1);
				
				// For example, finRot 300 and a start angle of 10 give 160 degrees after 0.5 s.
				_transforms[i].localRotation = Quaternion.Euler(0, 0, _time * _finalRotation[i] + _startRotation[i]);
				
				scale = _curveScaleBuy.Evaluate(_time);
				_transformsBuy[i].localScale = new Vector3(scale, scale, 1);
			}
			
			
			if (delta >= 1)
			{
				// Snaps every sprite to zero scale at its original local spot, so the reagents
				// stay hidden until the dialog rebuilds them.
				for (int i = 0; i < count; i++) 
				{
					_transforms[i].localScale = new Vector3(0, 0, 1);
					_transforms[i].localPosition = Vector3.zero;
					_transformsBuy[i].localScale = new Vector3(0, 0, 1);
				}
				Done();
			}
		}
	}
	
	/// <summary>
	/// Highlights and starts the rotation of every reagent view, staggered by a shared random delay
	/// plus 0.05 s per view. After 1 s, success keeps the highlight and stops the rotation. Failure
	/// clears and hides the highlight and stops upgradeAnimation instead.
	/// </summary>
	private class Action_AnimateCurrenciesRotate : Action_Updatable
	{
		private UISpritesAlligner _aligner;
		private bool _success;
		
		public Action_AnimateCurrenciesRotate(App app, UISpritesAlligner aligner, bool success) : base(app)
		{
			_aligner = aligner;
			_success = success;
		}
		
		public override void Start()
		{
			base.Start();
			int i = 0;
			float delay = UnityEngine.Random.Range(0f, 0.2f);
			foreach(SpriteRoot sprite in _aligner.sprites)
			{
				CurrencyView view = sprite.GetComponent<CurrencyView>();
				UnityUtils.SetVisible(view.selectionSprite.gameObject, true);
				view.selectionSprite.Color = Color.yellow;
				view.upgradeRotation.Play();
				// For example, a delay of 0.1 for the third view (i = 2) starts its rotation at
				// time 0.2.
				view.upgradeRotation.SetTime(delay + 0.05f*i);
				i++;
				int count = view.upgradeRotation.RotationZ.length;
				Keyframe key = view.upgradeRotation.RotationZ[count-1];
				// Randomises the last rotation key to ±10 degrees, so each view settles at its own
				// tilt.
				key.value = UnityEngine.Random.Range(-10f, 10f);
				view.upgradeRotation.RotationZ.MoveKey(count-1, key);
				
				view.upgradeAnimation.CollectElements();
				view.upgradeAnimation.Play();
			}
			
			SoundManager.PlaySound("CraftingStartChimes");
		}
		
		protected override void OnUpdate()
		{
			if (_time >= 1)
			{
				foreach(SpriteRoot sprite in _aligner.sprites)
				{
					CurrencyView view = sprite.GetComponent<CurrencyView>();
					if (_success)
					{
						view.selectionSprite.Color = Color.yellow;
						view.upgradeRotation.Stop();
					}
					else
					{
						view.selectionSprite.Color = Color.white;
						UnityUtils.SetVisible(view.selectionSprite.gameObject, false);
						view.upgradeAnimation.Stop();
					}
				}
				Done();
			}
		}
	}
	
	/// <summary>
	/// An accord of one sequence per reagent view: a random 0–0.25 s real-time delay, then a crack
	/// animation.
	/// </summary>
	private class Action_BreakCurrencies : ActionAccord
	{
		private UISpritesAlligner _aligner;
		
		private App _app;
		
		public Action_BreakCurrencies(App app, UISpritesAlligner aligner)
		{
			_aligner = aligner;
			_app = app;
		}
		
		public override void Start()
		{
			int variant = UnityEngine.Random.Range(0, 2);
			foreach(SpriteRoot sprite in _aligner.sprites)
			{
				ActionSequence sequence = new ActionSequence();
				sequence.Add(new Action_RealtimeDelay(_app, UnityEngine.Random.Range(0f, 0.25f)));
				CurrencyView view = sprite.GetComponent<CurrencyView>();
				string animation = "crack" + variant;
				// variant starts at 0 or 1 and cycles modulo 3. A start of 1 gives crack1, crack2,
				// crack0 for three views.
				variant = ((variant + 1) % 3);
				// view and animation are declared inside the loop, so each lambda keeps its own
				// values.
				sequence.Add(new ActionCall(() => { 
					UnityUtils.SetVisible(view.cracksSprite.gameObject, true);
					view.cracksSprite.PlayAnim(animation);
				}));
				Add(sequence);
			}
			
			// Called after adding the child sequences so the accord starts all of them.
			base.Start();
			
			SoundManager.PlaySound("CraftingFailBreak");
		}
	}
	
	/// <summary>
	/// Shows the result text and plays its curves. The "UpgradeText" child is hidden and reset to
	/// frame 0 first. When the main curves finish, that child is revealed and played, and the
	/// action finishes.
	/// </summary>
	private class Action_AnimateResult : GameAction
	{
		private bool _success;
		private SpriteText _resultText;
		private UIAnimationCurves _curves;
		private UIAnimationCurves _curvesTap;
		
		public Action_AnimateResult(SpriteText resultText, bool success)
		{
			_resultText = resultText;
			_success = success;
		}
		
		public override void Start()
		{
			base.Start();
			UnityUtils.SetVisible(_resultText.gameObject, true);
			_curves = _resultText.GetComponent<UIAnimationCurves>();
			_curves.OnFinish += OnFinished;
			_curves.Play();
			
			_curvesTap = UnityUtils.FindChild(_resultText.gameObject, "UpgradeText").GetComponent<UIAnimationCurves>();
			UnityUtils.SetVisible(_curvesTap.gameObject, false);
			_curvesTap.Sample(0);
			_curvesTap.Stop();
			
			if (_success)
			{
				_resultText.Color = Color.white;
				_resultText.Text = Strings.GetString("Upgrade SUCCESSFUL!");
				
				SoundManager.PlaySound("CraftingSuccessText");
			}
			else
			{
				_resultText.Color = Color.red;
				_resultText.Text = Strings.GetString("Upgrade FAILED!");
				
				SoundManager.PlaySound("CraftingFailText");
			}
		}
		
		private void OnFinished()
		{
			_curves.OnFinish -= OnFinished;
			
			UnityUtils.SetVisible(_curvesTap.gameObject, true);
			_curvesTap.Play();
			
			Finish();
		}
	}
	
	private class Action_HideResult : GameAction
	{
		private SpriteText _resultText;
		
		public Action_HideResult(SpriteText resultText)
		{
			_resultText = resultText;
		}
		
		/// <summary>
		/// Finishes at once after hiding the result text and stopping its child animation.
		/// </summary>
		public override void Start()
		{
			base.Start();
			UnityUtils.SetVisible(_resultText.gameObject, false);
			UnityUtils.FindChild(_resultText.gameObject, "UpgradeText").GetComponent<UIAnimationCurves>().Stop();
			Finish();
		}
	}
	
	/// <summary>
	/// Finishes on the next press of the overlay button and hides the star. It unsubscribes first,
	/// so later presses do not finish it again.
	/// </summary>
	private class Action_WaitForTap : GameAction
	{
		private ButtonProcessor _processor;
		private PackedSprite _upgradeStar;
		public Action_WaitForTap(ButtonProcessor processor, PackedSprite upgradeStar)
		{
			_processor = processor;
			_upgradeStar = upgradeStar;
		}
		
		public override void Start()
		{
			base.Start();
			_processor.OnButtonPressed += OnPressed;
		}
		
		private void OnPressed()
		{
			_processor.OnButtonPressed -= OnPressed;
			UnityUtils.SetVisible(_upgradeStar.gameObject, false);
			Finish();
		}
	}
	
	/// <summary>
	/// Rebuilds the dialog with reagents and prices for the new level. It then scales every new
	/// view to zero, so the following Action_ShowCurrencies grows them in from nothing.
	/// </summary>
	private class Action_RenewCurrencies : GameAction
	{
		private CraftingDialog _dialog;
		private App _app;
		
		public Action_RenewCurrencies(App app, CraftingDialog dialog)
		{
			_dialog = dialog;
			_app = app;
		}
		
		public override void Start()
		{
			base.Start();
			_dialog.SetContent(_dialog.oldItemView.metaItem.item, _app.coreCtx, true);
			foreach(SpriteRoot sprite in _dialog.componentsAlligner.sprites)
			{
				sprite.transform.localScale = new Vector3(0, 0, 1);
			}
			Finish();
		}
	}
	
	private class Action_ShowCurrencies : Action_Updatable
	{
		private UISpritesAlligner _aligner;
		private float _duration;
		private bool _show;
		
		private List<Transform> _transforms = new List<Transform>();
		
		public Action_ShowCurrencies(App app, UISpritesAlligner aligner, float duration, bool show) : base(app)
		{
			_show = show;
			_aligner = aligner;
			_duration = duration;
		}
		
		/// <summary>
		/// The transforms are collected at Start, so this acts on whichever views exist then. That
		/// matters because Action_RenewCurrencies replaces them between the hide and the show.
		/// </summary>
		public override void Start()
		{
			base.Start();
			foreach(SpriteRoot sprite in _aligner.sprites)
			{
				_transforms.Add(sprite.transform);
			}
		}
		
		protected override void OnUpdate()
		{
			// For example, with a duration of 0.25 and 0.1 s elapsed, delta is 0.4. The scale is
			// 0.4 when showing and 0.6 when hiding, clamped to the 0–1 range.
			float delta = _time / _duration;
			float scale = _show ? delta : 1-delta;
			scale = Mathf.Clamp01(scale);
			
			foreach(Transform t in _transforms)
			{
				t.localScale = new Vector3(scale, scale, 1);
			}
			
			if (delta >= 1)
			{
				Done();
			}
		}
	}
	
	/// <summary>
	/// After 0.8 s, shows the drop element with the preview meta item built before the upgrade. It
	/// plays the drop curves and the old item's curves together. When the drop curves finish, it
	/// stops both and completes.
	/// </summary>
	private class Action_OldItemDropFromTop : Action_Updatable
	{
		private UIAnimationCurves _curves;
		private UIAnimationCurves _oldItemCurves;
		private CraftingDialog _dialog;
		private ItemCraftElement _dropItem;
		
		private bool _visible;
		
		public Action_OldItemDropFromTop(App app, CraftingDialog dialog, ItemCraftElement dropItem) : base(app)
		{
			_dialog = dialog;
			_dropItem = dropItem;
			_curves = dropItem.GetComponent<UIAnimationCurves>();
			_oldItemCurves = dialog.oldItemView.GetComponentInChildren<UIAnimationCurves>();
		}
		
		protected override void OnUpdate()
		{
			if (_time > 0.8f && !_visible)
			{
				UnityUtils.SetVisible(_dropItem.gameObject, true);
				_dropItem.SetItem(_dialog.newItemView.metaItem);
				_curves.OnFinish += OnFinished;
				_curves.Play();
				_visible = true;
				_oldItemCurves.Play();
			}
		}
		
		private void OnFinished()
		{
			_curves.OnFinish -= OnFinished;
			_oldItemCurves.Stop();
			_curves.Stop();
			Done();
		}
	}
	
	/// <summary>
	/// Slides the old item's world x from the left placeholder to the middle one, keeping y and z.
	/// The curve is keyed 0 to 1 and evaluated at elapsed seconds, and the caller passes a duration
	/// of 1.
	/// </summary>
	private class Action_MaximumUpgrade : Action_Updatable
	{
		private float _duration;
		private CraftingDialog _dialog;
		
		private AnimationCurve _oldItemCurveX = new AnimationCurve();
		
		public Action_MaximumUpgrade(App app, CraftingDialog dialog, float duration) : base(app)
		{
			_dialog = dialog;
			_duration = duration;
		}
		
		public override void Start()
		{
			base.Start();
			
			_oldItemCurveX.AddKey(new Keyframe(0, _dialog.oldItemLeftPlaceholder.position.x));
			_oldItemCurveX.AddKey(new Keyframe(1, _dialog.oldItemMiddlePlaceholder.position.x));
		}
		
		protected override void OnUpdate()
		{
			float delta = _time / _duration;
			
			Vector3 position = _dialog.oldItemView.transform.position;
			_dialog.oldItemView.transform.position = new Vector3(_oldItemCurveX.Evaluate(_time), position.y, position.z);
			
			if (delta >= 1)
			{
				Done();
			}
		}
	}
}
