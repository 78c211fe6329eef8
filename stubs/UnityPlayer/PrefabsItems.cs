// Stands in for the Unity player's built prefabs of the items screens (store, inventory, their item rows, the hero's
// slots, the crafting and other item dialogs) and of the menus (pause menu, game menu, about and help dialogs): the
// code's own components, wired as the prefabs wire their public fields, and the blank named children the code finds,
// placed so that each can be tapped. No art.
using UnityEngine;

public static partial class Prefabs
{
	const float MenuButtonWidth = 300f;
	const float MenuButtonHeight = 80f;
	// an item's picture, in the UI camera's units (1280 high)
	const float ItemSize = 150f;

	static partial void PrepareItems()
	{
		ItemView();
		EquipingSlot();
		ItemStoreElement();
		ItemsScreen("InventoryScreen", false);
		ItemsScreen("ItemsStoreScreen", true);
		CurrencyView();
		CraftingDialog();
		NotApplicableItemDialog();
		TimeToUpgradeDialog();
		ItemUpgradeReadyDialog();
		PauseMenu();
		GameMenu();
		AboutDialog("AboutDialog");
		AboutDialog("HelpDialog");
		foreach (string ui in new string[] { "ItemView", "EquipingSlot", "ItemStoreElement", "InventoryScreen", "ItemsStoreScreen", "CurrencyView",
			"Dialogs/CraftingDialog", "Dialogs/NotApplicableItemDialog", "Dialogs/NotApplicableItemDialogItem", "Dialogs/TimeToUpgradeDialog",
			"Dialogs/ItemUpgradeReadyDialog", "Dialogs/PauseMenu_copy", "Dialogs/GameMenu", "Dialogs/AboutDialog", "Dialogs/HelpDialog" })
		{
			UILayer(Asset(App.uiPath + ui + ".prefab").transform);
		}
	}

	// a dialog's button that reports its id, with its title
	static DialogButton DialogButton(GameObject owner, string name, string id, string ownerPath, Vector3 position)
	{
		GameObject go = Child(owner, name, ownerPath);
		go.transform.localPosition = position;
		UIButton button = go.AddComponent<UIButton>();
		button.width = MenuButtonWidth;
		button.height = MenuButtonHeight;
		Child(go, "Text", ownerPath + "/" + name).AddComponent<SpriteText>();
		DialogButton dialogButton = go.AddComponent<DialogButton>();
		dialogButton.buttonID = id;
		return dialogButton;
	}

	// the dialog's close button, at its top right corner
	static ButtonProcessor CloseButton(GameObject dialog, string path)
	{
		ButtonProcessor close = Button(dialog, "CloseButton", path);
		close.GetComponent<UIButton>().width = 80;
		close.GetComponent<UIButton>().height = 80;
		close.transform.localPosition = new Vector3(250, 250, -1);
		return close;
	}

	// PauseMenuDialog: resume, restart, retreat and the sound switch, in a column; the blockers over the
	// buttons that the tutorial keeps from being pressed
	static void PauseMenu()
	{
		string path = App.uiPath + "Dialogs/PauseMenu_copy.prefab";
		GameObject prefab = Asset(path);
		PauseMenuDialog dialog = prefab.AddComponent<PauseMenuDialog>();
		dialog.closeButton = CloseButton(prefab, path);
		string[] ids = { "resume", "restart", "retreat", "sound" };
		string[] names = { "ResumeButton", "RestartButton", "RetreatButton", "SoundButton" };
		for (int i = 0; i < ids.Length; i++)
		{
			dialog.buttons.Add(DialogButton(prefab, names[i], ids[i], path, new Vector3(0, 150 - i * 100, -1)));
		}
		dialog.tutorialBlockers = Child(prefab, "TutorialBlockers", path);
		dialog.tutorialBlockersTransparent = Child(prefab, "TutorialBlockersTransparent", path);
	}

	// a switch with its body and its on and off labels
	static SwitchButton Switch(GameObject owner, string name, string ownerPath, Vector3 position)
	{
		string path = ownerPath + "/" + name;
		GameObject go = Child(owner, name, ownerPath);
		go.transform.localPosition = position;
		SwitchButton switchButton = go.AddComponent<SwitchButton>();
		switchButton.body = Child(go, "Body", path).AddComponent<PackedSprite>();
		switchButton.button = Button(go, "Button", path);
		switchButton.button.GetComponent<UIButton>().width = MenuButtonWidth;
		switchButton.button.GetComponent<UIButton>().height = MenuButtonHeight;
		// the switch shows one of them, over its button
		switchButton.onText = Text(go, "OnText", path, new Vector3(0, 0, -1), "ON").gameObject;
		switchButton.offText = Text(go, "OffText", path, new Vector3(0, 0, -1), "OFF").gameObject;
		return switchButton;
	}

	// GameMenuDialog: the sound, music and notification switches, and the buttons under Shift/Buttons
	static void GameMenu()
	{
		string path = App.uiPath + "Dialogs/GameMenu.prefab";
		GameObject prefab = Asset(path);
		GameMenuDialog dialog = prefab.AddComponent<GameMenuDialog>();
		dialog.closeButton = CloseButton(prefab, path);
		dialog.soundButton = Switch(prefab, "SoundSwitch", path, new Vector3(-200, 150, -1));
		dialog.musicButton = Switch(prefab, "MusicSwitch", path, new Vector3(200, 150, -1));
		dialog.notificationButton = Switch(prefab, "NotificationSwitch", path, new Vector3(200, 150, -1));
		GameObject shift = Child(prefab, "Shift", path);
		string buttonsPath = path + "/Shift";
		GameObject buttons = Child(shift, "Buttons", buttonsPath);
		buttonsPath += "/Buttons";
		string[] ids = { "about", "credits", "help", "privacy", "more_games", "game_center" };
		string[] names = { "AboutButton", "CreditsButton", "HelpButton", "PrivacyTermsButton", "MoreGamesButton", "GameCenterButton" };
		for (int i = 0; i < ids.Length; i++)
		{
			dialog.buttons.Add(DialogButton(buttons, names[i], ids[i], buttonsPath, new Vector3(0, 50 - i * 90, -1)));
		}
	}

	// AboutDialog (and the help dialog, the same): a title and a text that a scroll list scrolls
	static void AboutDialog(string name)
	{
		string path = App.uiPath + "Dialogs/" + name + ".prefab";
		GameObject prefab = Asset(path);
		AboutDialog dialog = prefab.AddComponent<AboutDialog>();
		dialog.closeButton = CloseButton(prefab, path);
		dialog.titleText = Child(prefab, "TitleText", path).AddComponent<SpriteText>();
		dialog.scrollList = Child(prefab, "ScrollList", path).AddComponent<UIScrollList>();
		dialog.text = Child(prefab, "Text", path).AddComponent<SpriteText>();
	}

	// a blank child at a place in its owner
	static GameObject Place(GameObject owner, string name, string ownerPath, Vector3 position)
	{
		GameObject go = Child(owner, name, ownerPath);
		go.transform.localPosition = position;
		return go;
	}

	static SpriteText Text(GameObject owner, string name, string ownerPath, Vector3 position)
	{
		return Place(owner, name, ownerPath, position).AddComponent<SpriteText>();
	}

	// a text that the prefab itself holds
	static SpriteText Text(GameObject owner, string name, string ownerPath, Vector3 position, string text)
	{
		SpriteText spriteText = Text(owner, name, ownerPath, position);
		spriteText.text = text;
		return spriteText;
	}

	// a sprite of a size, drawn by its renderer
	static T Sprite<T>(GameObject owner, string name, string ownerPath, Vector3 position, float width, float height) where T : SpriteRoot
	{
		GameObject go = Place(owner, name, ownerPath, position);
		go.AddComponent<MeshRenderer>();
		T sprite = go.AddComponent<T>();
		sprite.width = width;
		sprite.height = height;
		return sprite;
	}

	// a button of a size, with its label
	static ButtonProcessor SizedButton(GameObject owner, string name, string ownerPath, Vector3 position, float width, float height)
	{
		ButtonProcessor button = Button(owner, name, ownerPath);
		button.transform.localPosition = position;
		UIButton uiButton = button.GetComponent<UIButton>();
		uiButton.width = width;
		uiButton.height = height;
		return button;
	}

	// the item's picture on its rarity's background, with its upgrade level and the level that can be paid for
	static void ItemView()
	{
		string path = App.uiPath + "ItemView.prefab";
		GameObject prefab = Asset(path);
		ItemView view = prefab.AddComponent<ItemView>();
		view.backgroundSprite = Sprite<PackedSprite>(prefab, "Background", path, new Vector3(0, 0, 1), ItemSize, ItemSize);
		view.itemSprite = Sprite<SimpleSprite>(prefab, "ItemSprite", path, Vector3.zero, ItemSize, ItemSize);
		view.currentLevelPlate = Place(prefab, "CurrentLevelPlate", path, new Vector3(-50, -50, -1));
		view.currentLevelLabel = Text(view.currentLevelPlate, "CurrentLevelLabel", path + "/CurrentLevelPlate", Vector3.zero);
		view.availableLevelPlate = Place(prefab, "AvailableLevelPlate", path, new Vector3(50, -50, -1));
		view.availableLevelLabel = Text(view.availableLevelPlate, "AvailableLevelLabel", path + "/AvailableLevelPlate", Vector3.zero);
	}

	// a hero's slot on the items screens: its button, the place of its item's picture, its selection frame
	static void EquipingSlot()
	{
		string path = App.uiPath + "EquipingSlot.prefab";
		GameObject prefab = Asset(path);
		EquipingSlot slot = prefab.AddComponent<EquipingSlot>();
		slot.slotButton = SizedButton(prefab, "SlotButton", path, new Vector3(0, 0, 2), ItemSize, ItemSize);
		slot.itemPlaceholder = Place(prefab, "ItemPlaceholder", path, new Vector3(0, 0, -1)).transform;
		slot.selectionFrame = Place(prefab, "SelectionFrame", path, new Vector3(0, 0, -2)).transform;
		slot.hidingSprite = Place(prefab, "HidingSprite", path, new Vector3(0, 0, -3));
		slot.slotLabel = Text(prefab, "SlotLabel", path, new Vector3(-70, -60, -1));
	}

	// an item's row in the lists: its picture (a button), name, stats, and the plate of the two buttons that the
	// item's state gives (buy; sell and equip; upgrade and unequip) with its price; low enough that the store's list
	// under its featured item shows three whole rows, which end above the screen's tabs
	static void ItemStoreElement()
	{
		string path = App.uiPath + "ItemStoreElement.prefab";
		GameObject prefab = Asset(path);
		prefab.AddComponent<UIListItemContainer>();
		ItemStoreElement row = prefab.AddComponent<ItemStoreElement>();
		row.rarityBackground1 = Sprite<PackedSprite>(prefab, "RarityBackground1", path, new Vector3(0, 0, 5), 560, 245);
		row.rarityBackground2 = Sprite<PackedSprite>(prefab, "RarityBackground2", path, new Vector3(-150, 40, 4), ItemSize + 10, ItemSize + 10);
		Place(prefab, "ViewPlaceholder", path, new Vector3(-150, 40, -1));
		row.itemButton = SizedButton(prefab, "ItemButton", path, new Vector3(-150, 40, 1), ItemSize, ItemSize);
		row.nameText = Text(prefab, "NameText", path, new Vector3(-260, 100, -1));
		row.descriptionLabel = Text(prefab, "DescriptionLabel", path, new Vector3(-260, -60, -1)).gameObject.AddComponent<ItemDescriptionLabel>();
		row.salePlate = Place(prefab, "SalePlate", path, new Vector3(-150, -110, -1));
		row.saleText = Text(row.salePlate, "SaleText", path + "/SalePlate", Vector3.zero);
		row.itemSelectionFrame = Place(prefab, "ItemSelectionFrame", path, new Vector3(0, 0, 4));

		string platePath = path + "/ButtonsPlate";
		GameObject platePlace = Place(prefab, "ButtonsPlate", path, new Vector3(130, 0, -1));
		ItemButtonsPlate plate = platePlace.AddComponent<ItemButtonsPlate>();
		row.buttonsPlate = plate;
		plate.topButtonPlaceholder = Place(platePlace, "TopButtonPlaceholder", platePath, new Vector3(0, 62, 0)).transform;
		plate.bottomButtonPlaceholder = Place(platePlace, "BottomButtonPlaceholder", platePath, new Vector3(0, -62, 0)).transform;
		plate.buyPlate = Place(platePlace, "BuyPlate", platePath, new Vector3(0, 62, 0));
		string buyPath = platePath + "/BuyPlate";
		plate.regularBackground = Place(plate.buyPlate, "RegularBackground", buyPath, Vector3.zero);
		plate.discountBackground = Place(plate.buyPlate, "DiscountBackground", buyPath, Vector3.zero);
		plate.priceLabel = Text(plate.buyPlate, "PriceLabel", buyPath, new Vector3(0, 0, -1));
		plate.SC = Place(plate.buyPlate, "SC", buyPath, new Vector3(-40, 0, -1)).transform;
		plate.HC = Place(plate.buyPlate, "HC", buyPath, new Vector3(-40, 0, -1)).transform;
		// the old price, on the discount's background that a price off sale hides
		string discountPath = buyPath + "/DiscountBackground";
		plate.oldPriceLabel = Text(plate.discountBackground, "OldPriceLabel", discountPath, new Vector3(0, 30, -1));
		plate.oldSC = Place(plate.discountBackground, "OldSC", discountPath, new Vector3(-40, 30, -1)).transform;
		plate.oldHC = Place(plate.discountBackground, "OldHC", discountPath, new Vector3(-40, 30, -1)).transform;
	}

	// An items screen: the hero's slots with the preview of the selected slot's item on the left (ItemsScreenGui.Init
	// moves them to the left column), the list of items on the right; the store also offers its featured item over
	// the list. In front of the shared background.
	static void ItemsScreen(string name, bool store)
	{
		string path = App.uiPath + name + ".prefab";
		GameObject prefab = Asset(path);
		ItemsScreenGui gui = prefab.AddComponent<ItemsScreenGui>();

		string slotsPath = path + "/SlotsContainer";
		GameObject slotsPlace = Place(prefab, "SlotsContainer", path, new Vector3(0, 0, 200));
		SlotsContainer slots = slotsPlace.AddComponent<SlotsContainer>();
		gui.slotsContainer = slots;
		ItemSlotGUI[] guiSlots = { ItemSlotGUI.HEAD, ItemSlotGUI.BODY, ItemSlotGUI.FEETS, ItemSlotGUI.MAIN_HAND, ItemSlotGUI.OFF_HAND, ItemSlotGUI.JEWEL_1, ItemSlotGUI.JEWEL_2 };
		for (int i = 0; i < guiSlots.Length; i++)
		{
			Vector3 position = new Vector3(-330 + (i / 3) * 160, 380 - (i % 3) * 160, 0);
			Place(slotsPlace, "Slot_" + guiSlots[i], slotsPath, position).AddComponent<EquipingSlotInitializer>().guiSlot = guiSlots[i];
		}
		slots.maleSiluette = Sprite<PackedSprite>(slotsPlace, "MaleSiluette", slotsPath, new Vector3(-170, 220, 10), 450, 480);
		slots.femaleSiluette = Sprite<PackedSprite>(slotsPlace, "FemaleSiluette", slotsPath, new Vector3(-170, 220, 10), 450, 480);
		slots.levelPlate = Place(slotsPlace, "LevelPlate", slotsPath, new Vector3(230, 400, 0)).AddComponent<LevelPlate>();
		slots.levelPlate.levelLabel = Text(slots.levelPlate.gameObject, "LevelLabel", slotsPath + "/LevelPlate", Vector3.zero);
		slots.levelPlate.progressBar = Sprite<UIProgressBar>(slots.levelPlate.gameObject, "ProgressBar", slotsPath + "/LevelPlate", new Vector3(0, -40, 0), 300, 30);
		slots.statsBoard = Place(slotsPlace, "StatsBoard", slotsPath, new Vector3(230, 300, 0)).AddComponent<StatsBoard>();
		slots.statsBoard.label = Text(slots.statsBoard.gameObject, "Label", slotsPath + "/StatsBoard", Vector3.zero);

		string previewPath = slotsPath + "/ItemPreview";
		GameObject previewPlace = Place(slotsPlace, "ItemPreview", slotsPath, new Vector3(0, -250, 0));
		SelectedItemPreview preview = previewPlace.AddComponent<SelectedItemPreview>();
		slots.itemPreview = preview;
		preview.previewElements = Place(previewPlace, "PreviewElements", previewPath, Vector3.zero);
		string elementsPath = previewPath + "/PreviewElements";
		preview.itemViewOffset = Place(preview.previewElements, "ItemViewOffset", elementsPath, new Vector3(-300, 0, 0)).transform;
		preview.itemNameText = Text(preview.previewElements, "ItemNameText", elementsPath, new Vector3(-200, 60, 0));
		preview.itemDescriptionLabel = Text(preview.previewElements, "ItemDescriptionLabel", elementsPath, new Vector3(-200, 0, 0)).gameObject.AddComponent<ItemDescriptionLabel>();
		preview.noItemLabel = Place(previewPlace, "NoItemLabel", previewPath, new Vector3(-200, 0, 0));
		preview.noItemLabel.AddComponent<SpriteText>();
		// the buttons are item details: hidden with them while no owned item is shown
		preview.buttonsPlate = Place(preview.previewElements, "ButtonsPlate", elementsPath, new Vector3(250, 0, 0));
		preview.topPlaceholder = Place(preview.buttonsPlate, "TopPlaceholder", elementsPath + "/ButtonsPlate", new Vector3(0, 70, 0)).transform;
		preview.bottomPlaceholder = Place(preview.buttonsPlate, "BottomPlaceholder", elementsPath + "/ButtonsPlate", new Vector3(0, -70, 0)).transform;

		string listPath = path + "/ItemsList";
		GameObject listPlace = Place(prefab, "ItemsList", path, new Vector3(0, 0, 200));
		ItemsList list = listPlace.AddComponent<ItemsList>();
		gui.itemsList = list;
		list.scrollList = Place(listPlace, "ScrollList", listPath, Vector3.zero).AddComponent<PageScrollList>();
		list.scrollList.orientation = UIScrollList.ORIENTATION.VERTICAL;
		list.scrollList.viewableArea = new Vector2(560, 1000);
		list.scrollList.itemSpacing = 10;
		list.scrollList.itemPrefab = Asset(App.uiPath + "ItemStoreElement.prefab");
		list.emptyListSprite = Text(listPlace, "EmptyListSprite", listPath, Vector3.zero);

		if (store)
		{
			FeaturedItem(prefab, path);
		}
	}

	// the store's offer of one item over the list, rolled in and out
	static void FeaturedItem(GameObject screen, string screenPath)
	{
		string path = screenPath + "/FeaturedItemPlate";
		GameObject go = Place(screen, "FeaturedItemPlate", screenPath, new Vector3(446, 420, 150));
		FeaturedItemGui plate = go.AddComponent<FeaturedItemGui>();
		screen.GetComponent<ItemsScreenGui>().featuredItemPlate = plate;
		plate.rollAnimationCurve = go.AddComponent<UIAnimationCurves>();
		plate.itemBackgroundSprite = Sprite<PackedSprite>(go, "ItemBackgroundSprite", path, new Vector3(-180, 0, 1), ItemSize, ItemSize);
		plate.itemSprite = Sprite<SimpleSprite>(go, "ItemSprite", path, new Vector3(-180, 0, 0), ItemSize, ItemSize);
		plate.nameText = Text(go, "NameText", path, new Vector3(-170, 60, 0));
		plate.descriptionLabel = Text(go, "DescriptionLabel", path, new Vector3(-60, 20, 0)).gameObject.AddComponent<ItemDescriptionLabel>();
		plate.regularBackground = Place(go, "RegularBackground", path, new Vector3(0, 0, 2));
		plate.discountBackground = Place(go, "DiscountBackground", path, new Vector3(0, 0, 2));
		plate.regularPriceText = Text(go, "RegularPriceText", path, new Vector3(-60, -30, 0));
		plate.regularHCicon = Place(go, "RegularHCicon", path, new Vector3(-90, -30, 0));
		plate.regularSCicon = Place(go, "RegularSCicon", path, new Vector3(-90, -30, 0));
		// the old price, on the discount's background that a price off sale hides
		string discountPath = path + "/DiscountBackground";
		plate.oldPriceText = Text(plate.discountBackground, "OldPriceText", discountPath, new Vector3(-60, -10, -2));
		plate.oldHCicon = Place(plate.discountBackground, "OldHCicon", discountPath, new Vector3(-90, -10, -2));
		plate.oldSCicon = Place(plate.discountBackground, "OldSCicon", discountPath, new Vector3(-90, -10, -2));
		plate.buyPlaceholder = Place(go, "BuyPlaceholder", path, new Vector3(130, 0, -1)).transform;
	}

	// an item's card in the crafting dialog, its picture placed in its ViewPlaceholder; its curves move it
	static ItemCraftElement CraftElement(GameObject owner, string name, string ownerPath, Vector3 position)
	{
		string path = ownerPath + "/" + name;
		GameObject go = Place(owner, name, ownerPath, position);
		go.AddComponent<UIAnimationCurves>();
		ItemCraftElement element = go.AddComponent<ItemCraftElement>();
		element.rarityBackground = Sprite<PackedSprite>(go, "RarityBackground", path, new Vector3(0, 0, 2), 300, 380);
		Place(go, "ViewPlaceholder", path, new Vector3(0, 60, 0));
		element.nameText = Text(go, "NameText", path, new Vector3(-140, 180, 0));
		element.descriptionLabel = Text(go, "DescriptionLabel", path, new Vector3(-140, -60, 0)).gameObject.AddComponent<ItemDescriptionLabel>();
		return element;
	}

	// a resource that an upgrade takes, with the count the player has and its buy button
	static void CurrencyView()
	{
		string path = App.uiPath + "CurrencyView.prefab";
		GameObject prefab = Asset(path);
		prefab.AddComponent<MeshRenderer>();
		SimpleSprite sprite = prefab.AddComponent<SimpleSprite>();
		sprite.width = 180;
		sprite.height = 260;
		CurrencyView view = prefab.AddComponent<CurrencyView>();
		view.backgroundSprite = Sprite<PackedSprite>(prefab, "BackgroundSprite", path, new Vector3(0, 40, 2), 160, 160);
		view.selectionSprite = Sprite<SlicedSprite>(prefab, "SelectionSprite", path, new Vector3(0, 40, 1), 170, 170);
		view.currencyImage = Sprite<SimpleSprite>(prefab, "CurrencyImage", path, new Vector3(0, 40, 0), 120, 120);
		view.cracksSprite = Sprite<PackedSprite>(prefab, "CracksSprite", path, new Vector3(0, 40, -1), 120, 120);
		view.counterText = Text(prefab, "CounterText", path, new Vector3(-30, -30, -1));
		view.buyButton = SizedButton(prefab, "BuyButton", path, new Vector3(0, -90, 0), 170, 70);
		view.buyButtonText = view.buyButton.GetComponentInChildren<SpriteText>();
		view.priceBackground = Place(prefab, "PriceBackground", path, new Vector3(0, -140, 0));
		view.priceText = Text(view.priceBackground, "PriceText", path + "/PriceBackground", Vector3.zero);
		view.blocker = Place(prefab, "Blocker", path, new Vector3(0, -90, 1)).transform;
		view.notEnoughAnimation = Place(prefab, "NotEnoughAnimation", path, Vector3.zero).AddComponent<UIAnimationCurves>();
		view.upgradeAnimation = Place(prefab, "UpgradeAnimation", path, Vector3.zero).AddComponent<UIAnimationCurves>();
		view.upgradeRotation = Place(prefab, "UpgradeRotation", path, Vector3.zero).AddComponent<UIAnimationCurves>();
		// the crafting dialog's rotation sets the angle of the curve's last key
		view.upgradeRotation.RotationZ = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 0));
	}

	// an upgrade button that pays in gems ("hard") or coins ("soft"), with its chance and price; the blocker
	// comes in front of it when it is off
	static void CurrencyButton(CraftingDialog dialog, GameObject owner, string name, string id, string ownerPath, Vector3 position)
	{
		string path = ownerPath + "/" + name;
		DialogButton button = DialogButton(owner, name, id, ownerPath, position);
		UIButton uiButton = button.GetComponent<UIButton>();
		uiButton.width = 300;
		uiButton.height = 110;
		CurrencyDialogButton currency = button.gameObject.AddComponent<CurrencyDialogButton>();
		currency.buttonText = button.GetComponentInChildren<SpriteText>();
		currency.priceText = Text(button.gameObject, "PriceText", path, new Vector3(0, -30, -1));
		currency.currencySprite = Sprite<PackedSprite>(button.gameObject, "CurrencySprite", path, new Vector3(-110, -30, -1), 40, 40);
		GameObject blocker = Place(button.gameObject, "Blocker", path, new Vector3(0, 0, 1));
		currency.blocker = blocker.AddComponent<UIButton>();
		currency.blocker.width = 300;
		currency.blocker.height = 110;
		dialog.buttons.Add(button);
	}

	// CraftingDialog: the item now and upgraded, the resources the upgrade takes, the gem and coin upgrade buttons,
	// and what the upgrade's animation shows (the overlay to tap through, the result, the star, the dropping item)
	static void CraftingDialog()
	{
		string path = App.uiPath + "Dialogs/CraftingDialog.prefab";
		GameObject prefab = Asset(path);
		CraftingDialog dialog = prefab.AddComponent<CraftingDialog>();
		// below the top bar's buttons, which stay shown over the dialog
		dialog.closeButton = SizedButton(prefab, "CloseButton", path, new Vector3(800, 400, -1), 100, 100);
		dialog.oldItemLeftPlaceholder = Place(prefab, "OldItemLeftPlaceholder", path, new Vector3(-350, 250, 0)).transform;
		dialog.oldItemMiddlePlaceholder = Place(prefab, "OldItemMiddlePlaceholder", path, new Vector3(0, 250, 0)).transform;
		dialog.oldItemView = CraftElement(dialog.oldItemLeftPlaceholder.gameObject, "OldItemView", path + "/OldItemLeftPlaceholder", Vector3.zero);
		dialog.newItemView = CraftElement(prefab, "NewItemView", path, new Vector3(350, 250, 0));
		dialog.oldItemDrop = CraftElement(prefab, "OldItemDrop", path, new Vector3(350, 250, -5));
		dialog.upgradeArrow = Place(prefab, "UpgradeArrow", path, new Vector3(0, 250, 0));
		dialog.oldItemUpgradeMeter = Sprite<UIProgressBar>(prefab, "OldItemUpgradeMeter", path, new Vector3(-350, 0, 0), 300, 30);
		dialog.maxUpgradeText = Place(prefab, "MaxUpgradeText", path, new Vector3(0, -200, 0));
		dialog.maxUpgradeText.AddComponent<SpriteText>();

		string bottomPath = path + "/Bottom";
		dialog.bottom = Place(prefab, "Bottom", path, new Vector3(0, -250, 0));
		dialog.componentsAlligner = Place(dialog.bottom, "ComponentsAlligner", bottomPath, new Vector3(-300, 0, 0)).AddComponent<UISpritesAlligner>();
		dialog.componentsAlligner.spacing = 20;
		dialog.notEnoghResourceText = Text(dialog.bottom, "NotEnoghResourceText", bottomPath, new Vector3(-300, -180, 0));
		CurrencyButton(dialog, dialog.bottom, "HardButton", "hard", bottomPath, new Vector3(300, 70, 0));
		CurrencyButton(dialog, dialog.bottom, "SoftButton", "soft", bottomPath, new Vector3(300, -70, 0));

		// over the whole dialog while the upgrade plays
		GameObject overlay = Place(prefab, "UpgradeOverlayButton", path, new Vector3(0, 0, -20));
		dialog.upgradeOverlayButton = overlay.AddComponent<UIButton>();
		dialog.upgradeOverlayButton.width = 1920;
		dialog.upgradeOverlayButton.height = 1280;
		overlay.AddComponent<ButtonProcessor>();
		dialog.upgradeOverlay = Sprite<PackedSprite>(overlay, "UpgradeOverlay", path + "/UpgradeOverlayButton", Vector3.zero, 1920, 1280);
		dialog.upgradeResultText = Text(prefab, "UpgradeResultText", path, new Vector3(-200, -100, -21));
		dialog.upgradeResultText.gameObject.AddComponent<UIAnimationCurves>();
		Text(dialog.upgradeResultText.gameObject, "UpgradeText", path + "/UpgradeResultText", new Vector3(0, -60, 0)).gameObject.AddComponent<UIAnimationCurves>();
		dialog.upgradeStar = Sprite<PackedSprite>(prefab, "UpgradeStar", path, new Vector3(-350, 0, -22), 60, 60);
		dialog.upgradeStar.gameObject.AddComponent<UIAnimationCurves>();
	}

	// the heroes that can use an item that the chosen hero (or none) cannot: hire or equip each
	static void NotApplicableItemDialog()
	{
		string path = App.uiPath + "Dialogs/NotApplicableItemDialog.prefab";
		GameObject prefab = Asset(path);
		NotApplicableItemDialog dialog = prefab.AddComponent<NotApplicableItemDialog>();
		dialog.closeButton = SizedButton(prefab, "CloseButton", path, new Vector3(700, 450, -1), 100, 100);
		dialog.titleText = Text(prefab, "TitleText", path, new Vector3(-300, 400, 0));
		dialog.messageText = Text(prefab, "MessageText", path, new Vector3(-300, 300, 0));
		dialog.heroesScroll = Place(prefab, "HeroesScroll", path, Vector3.zero).AddComponent<UIScrollList>();
		dialog.heroesScroll.viewableArea = new Vector2(1200, 400);
		dialog.heroesScroll.itemSpacing = 20;
		dialog.backButton = SizedButton(prefab, "BackButton", path, new Vector3(0, -400, 0), 300, 110).GetComponent<UIButton>();

		string itemPath = App.uiPath + "Dialogs/NotApplicableItemDialogItem.prefab";
		GameObject item = Asset(itemPath);
		NotApplicableItemDialogItem row = item.AddComponent<NotApplicableItemDialogItem>();
		row.image = Sprite<SimpleSprite>(item, "Image", itemPath, new Vector3(0, 50, 0), 250, 250);
		row.buyButton = SizedButton(item, "BuyButton", itemPath, new Vector3(0, -140, -1), 250, 100).GetComponent<UIButton>();
		row.equipButton = SizedButton(item, "EquipButton", itemPath, new Vector3(0, -140, -1), 250, 100).GetComponent<UIButton>();
	}

	// a text with its shadow behind it
	static SpriteText Shadowed(GameObject owner, string name, string ownerPath, Vector3 position, out SpriteText shadow)
	{
		shadow = Text(owner, name + "Shadow", ownerPath, position + new Vector3(3, -3, 1));
		return Text(owner, name, ownerPath, position);
	}

	static UIButton DialogUIButton(GameObject owner, string name, string ownerPath, Vector3 position)
	{
		return SizedButton(owner, name, ownerPath, position, 300, 110).GetComponent<UIButton>();
	}

	// after a run of lost battles: go and upgrade the items (on the map) or close; its background and content
	// rolled in by their curves
	static void TimeToUpgradeDialog()
	{
		string path = App.uiPath + "Dialogs/TimeToUpgradeDialog.prefab";
		GameObject prefab = Asset(path);
		TimeToUpgradeDialog dialog = prefab.AddComponent<TimeToUpgradeDialog>();
		dialog.CurvesBackgroundIn = Place(prefab, "Background", path, new Vector3(0, 0, 5)).AddComponent<UIAnimationCurves>();
		GameObject content = Place(prefab, "Content", path, Vector3.zero);
		dialog.CurvesContentIn = content.AddComponent<UIAnimationCurves>();
		string contentPath = path + "/Content";
		dialog.TitleLabel = Shadowed(content, "TitleLabel", contentPath, new Vector3(-300, 300, 0), out dialog.TitleLabelShadow);
		dialog.MessageLabel = Shadowed(content, "MessageLabel", contentPath, new Vector3(-300, 150, 0), out dialog.MessageLabelShadow);
		dialog.InventoryButton = DialogUIButton(content, "InventoryButton", contentPath, new Vector3(0, -200, 0));
		dialog.CloseButton = DialogUIButton(content, "CloseButton", contentPath, new Vector3(500, 350, 0));
	}

	// after a run of won battles: an item a hero wears that the player can now upgrade, with its levels
	static void ItemUpgradeReadyDialog()
	{
		string path = App.uiPath + "Dialogs/ItemUpgradeReadyDialog.prefab";
		GameObject prefab = Asset(path);
		ItemUpgradeReadyDialog dialog = prefab.AddComponent<ItemUpgradeReadyDialog>();
		dialog.CurvesBackgroundIn = Place(prefab, "Background", path, new Vector3(0, 0, 5)).AddComponent<UIAnimationCurves>();
		GameObject content = Place(prefab, "Content", path, Vector3.zero);
		dialog.CurvesContentIn = content.AddComponent<UIAnimationCurves>();
		string contentPath = path + "/Content";
		dialog.TitleLabel = Shadowed(content, "TitleLabel", contentPath, new Vector3(-300, 350, 0), out dialog.TitleLabelShadow);
		dialog.MessageTopLabel = Shadowed(content, "MessageTopLabel", contentPath, new Vector3(-300, 250, 0), out dialog.MessageTopLabelShadow);
		dialog.ItemBackground = Sprite<PackedSprite>(content, "ItemBackground", contentPath, new Vector3(0, 50, 1), ItemSize, ItemSize);
		dialog.ItemImage = Sprite<SimpleSprite>(content, "ItemImage", contentPath, new Vector3(0, 50, 0), ItemSize, ItemSize);
		dialog.ItemLabel = Shadowed(content, "ItemLabel", contentPath, new Vector3(-100, -50, 0), out dialog.ItemLabelShadow);
		dialog.ItemLevel = Text(content, "ItemLevel", contentPath, new Vector3(-100, -100, 0));
		dialog.ItemNextLevel = Text(content, "ItemNextLevel", contentPath, new Vector3(100, -100, 0));
		dialog.ShowButton = DialogUIButton(content, "ShowButton", contentPath, new Vector3(0, -250, 0));
		dialog.CloseButton = DialogUIButton(content, "CloseButton", contentPath, new Vector3(500, 350, 0));
	}
}
