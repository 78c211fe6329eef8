/*
 * Inventory screen: Init sets up the shared items GUI in inventory mode and puts the number of new
 * items on this screen's button, and StartUp clears every new flag and sets that number to 0.
 * During the tutorial, StartUp schedules a step that points a finger and a tip at the bottom
 * button of the first list element. Pressing that button ends both overlays and starts a second
 * finger and tip on the item preview's bottom button.
 */
using UnityEngine;

public class InventoryScreen : UIItemsScreen
{
	public InventoryScreen(UIContext context) 
		: base(context) { }

	public override void Init(Transform uiCamera)
	{
		base.Init(uiCamera);
		_screenGui.Init(_context.app.coreCtx, _context, ItemsList.ContentType.INVENTORY);

		// Counts items flagged new, so with 5 items of which 2 are new the button shows 2; StartUp
		// clears the flags, so a later Init counts only items flagged new after that.
		int newItemsCount = 0;
		foreach (var item in _context.app.coreCtx.itemsInIventory)
		{
			if (item.isNew)
			{
				newItemsCount++;
			}
		}
		_context.sharedBackground.SetScreenButtonValue(Name(), newItemsCount);
	}
	
	public override void StartUp()
	{
		base.StartUp();
		
		foreach (Item item in _context.app.coreCtx.itemsInIventory)
		{
			item.isNew = false;
		}
		
		_context.sharedBackground.SetScreenButtonValue(Name(), 0);
		
		if (_context.app.coreCtx.isTutorial)
		{
			// The tutorial step runs after a one-frame wait action and reads scroll list element
			// 0, so the list must hold at least one element by then.
			var action = new ActionSequence(
				new ActionWait1Frame(),
				new ActionCall(() => EquipTutorialStep()));
			
			action.Start();
		}
	}
	
	protected override string PrefabName()
	{
		return "InventoryScreen";
	}
	
	public override string Name()
	{
		return "Inventory";
	}
	
	protected override string GetLocalizationName()
	{
		return Zenmetor.Localization.Strings.GetString("Inventory");
	}
	
	private void EquipTutorialStep()
	{
		Transform firstItemPlate = _screenGui.itemsList.scrollList.GetItem(0).gameObject.GetComponentInChildren<ItemStoreElement>().buttonsPlate.bottomButtonPlaceholder;
		ButtonProcessor firstItemButton = firstItemPlate.GetComponentInChildren<ButtonProcessor>();
		firstItemButton.SetUILockUntilClick();
		ActionTutorialFinger.Params fingerParams = new ActionTutorialFinger.Params(_context.app.uiCamera, firstItemButton.transform.position);
		var finger = new ActionTutorialFinger(_context.app, fingerParams);
		
		var tipParams = new TutorialAction.TutorialWindowParams(_context.app.uiCamera)
		{
			autoHide = true,
			title = Zenmetor.Localization.Strings.GetString("TutorialEquipBow_title"),
			description = Zenmetor.Localization.Strings.GetString("TutorialEquipBow_description"),
		};
		
		var tip = new TutorialAction(tipParams);
		
		// Both overlays end on the same press that advances the tutorial; UpgradeTutorialStep is
		// added after them and is not removed from the button here.
		firstItemButton.OnButtonPressed += finger.Terminate;
		firstItemButton.OnButtonPressed += tip.Terminate;
		
		finger.Start();
		tip.Start();
		
		firstItemButton.OnButtonPressed += UpgradeTutorialStep;
	}
	
	private void UpgradeTutorialStep()
	{
		GameAnalytics.LogFlurry_TUTORIAL_ACTION(Tutorial.TutorialEvent._13_EQUIP);
		
		ButtonProcessor button = _screenGui.slotsContainer.itemPreview.bottomPlaceholder.GetComponentInChildren<ButtonProcessor>();
		button.SetUILockUntilClick();
		ActionTutorialFinger.Params fingerParams = new ActionTutorialFinger.Params(_context.app.uiCamera, button.transform.position);
		var finger = new ActionTutorialFinger(_context.app, fingerParams);
		var tipProfile = new ShowTipAction.Profile(_context.app.uiCamera);
		tipProfile.title = Zenmetor.Localization.Strings.GetString("TutorialUpgradeBow_title");
		tipProfile.description = Zenmetor.Localization.Strings.GetString("TutorialUpgradeBow_description");
		tipProfile.hideOnTap = true;
		tipProfile.align = TipWindow.Align.TOP;
		var tip = new ShowTipAction(_context.app, tipProfile);
		button.OnButtonPressed += finger.Terminate;
		button.OnButtonPressed += tip.Terminate;
		// The finger starts only after a two-second delay in a sequence, while the tip starts at
		// once; both end when the preview button is pressed.
		new ActionSequence(new ActionDelaySec(2), finger).Start();
		tip.Start();
	}
}
