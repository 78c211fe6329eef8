// Stands in for the Unity player's built UI prefabs (the "gui" scene's screens and their parts): each placeholder
// prefab that UIContext, its screens and their dialogs load gets the code's own components, with the public fields
// that the prefab wires given blank named children holding the fields' components. No art.
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

public static partial class Prefabs
{
	static partial void PrepareUI()
	{
		// the shared parts
		SharedBackground();
		TopBar();
		ToScreenButton toScreen = Wired<ToScreenButton>("ToScreenButton");
		PackedSprite tab = toScreen.gameObject.AddComponent<PackedSprite>();
		tab.width = 200;
		tab.height = 100;
		// the count on its badge, hidden with it while there is nothing to count
		Inside(toScreen.counter, toScreen.counterLabel);
		Wired<HeroesScrollListElement>("HeroesScrollListElement");
		// the heroes screen and its cells
		HeroesGridScreen();
		HeroesGridCell();
		// the hero packs screen
		Wired<HeroPackContainer>("HeroPackScreen");
		HeroPack();
		Hero3DView();
		// the skills tree screen
		SkillsTreeScreen();
		// the heroes' training and level up dialogs
		HeroDialogs();
	}

	// each dialog's buttons in a row along its bottom, reporting their ids (the named ones) through a DialogButton
	static void HeroDialogs()
	{
		HeroTrainDialog train = Wired<HeroTrainDialog>("Dialogs/HeroTrainDialog");
		DialogButtons(train.cancelButton, "Cancel", train.trainButton, "Train");
		// the price goes with the paid training's label, not with the free one's
		Inside(train.trainWithPriceLabel.gameObject, train.trainPriceLabel);
		HeroLevelUpDialog levelUp = Wired<HeroLevelUpDialog>("Dialogs/HeroLevelUpDialog");
		DialogButtons(levelUp.collectButton, "Collect", levelUp.skillPointsButton, "SkillPoints");
		SpeedUpDialog speedUp = Wired<SpeedUpDialog>("Dialogs/SpeedUpDialog");
		DialogButtons(speedUp.ButtonFinishNow, null, speedUp.ButtonLeft, null, speedUp.ButtonRight, null, speedUp.CloseButton, null);
		// the finishing price and the free time each on the plate that the dialog shows for it
		Inside(speedUp.SpeedUpFinishNowPlate, speedUp.FinishNowText);
		Inside(speedUp.SpeedUpFreePlate, speedUp.SpeedUpTextTimeFree);
		PartyLevelUpDialog party = Wired<PartyLevelUpDialog>("Dialogs/PartyLevelUpDialog");
		DialogButtons(party.OkButton, null, party.CloseButton, null);
	}

	static void DialogButtons(params object[] buttonsAndIds)
	{
		for (int i = 0; i < buttonsAndIds.Length; i += 2)
		{
			UIButton button = (UIButton)buttonsAndIds[i];
			button.width = 180;
			button.transform.localPosition = new Vector3(-300 + i * 100, -300, 5);
			Part(button.gameObject, typeof(ButtonProcessor));
			Part(Child(button.gameObject, "Text", App.uiPath + "Dialogs/" + button.transform.root.name + ".prefab/" + button.name), typeof(SpriteText));
			if (buttonsAndIds[i + 1] != null) ((global::DialogButton)Part(button.gameObject, typeof(global::DialogButton))).buttonID = (string)buttonsAndIds[i + 1];
		}
	}

	static void SharedBackground()
	{
		SharedBackground background = Wired<SharedBackground>("SharedBackground");
		// the hero picker and the tabs are laid out from the screen's bottom left corner
		background.bottomLeft.localPosition = BottomLeft();
		background.heroesButton.transform.parent = background.bottomLeft;
		background.tabButtonsAlligner.transform.parent = background.bottomLeft;
		ChooseHeroButton heroes = background.heroesButton;
		Part(heroes.gameObject, typeof(ButtonProcessor));
		// behind the open heroes' list, under the picker: a tap on it closes the list
		Part(heroes.modalBackground, typeof(ButtonProcessor));
		UILayer(background.transform);
	}

	// the back button top left, the currencies' buttons top right
	static void TopBar()
	{
		TopBar bar = Wired<TopBar>("TopBar");
		float top = UIScreen.GetEZHeight() / 2 - 80, right = UIScreen.GetEZWidth() / 2;
		bar.backButton.transform.localPosition = new Vector3(-right + 120, top, 10);
		bar.addSCButton.transform.localPosition = new Vector3(right - 600, top, 10);
		bar.addHCButton.transform.localPosition = new Vector3(right - 360, top, 10);
		bar.tapjoyButton.transform.localPosition = new Vector3(right - 120, top, 10);
	}

	// the screen's bottom left corner, from its centre
	static Vector3 BottomLeft()
	{
		return new Vector3(-UIScreen.GetEZWidth() / 2, -UIScreen.GetEZHeight() / 2, 10);
	}

	// a hero pack's tile, with a title for each rarity: common, uncommon, rare
	static void HeroPack()
	{
		HeroPack pack = Wired<HeroPack>("HeroPack");
		pack.gameObject.AddComponent<PackedSprite>().width = 300;
		// the portrait above, the buy button below
		pack.portraitOffset.localPosition = new Vector3(0, 150, 10);
		pack.buyButtonPlaceholder.localPosition = new Vector3(0, -150, 10);
		Inside(pack.lockPlate, pack.lockLevelText);
		foreach (string rarity in new string[] { "CommonTitle", "UncommonTitle", "RareTitle" })
		{
			GameObject title = Child(pack.gameObject, rarity, App.uiPath + "HeroPack.prefab");
			Part(Child(title, "Text", App.uiPath + "HeroPack.prefab/" + rarity), typeof(SpriteText));
			pack.titleTransform.Add(title);
		}
		UILayer(pack.transform);
	}

	// the "gui" scene shows heroes' models in the 3D views of the packs and skills screens
	public static void Gui()
	{
		Models();
	}

	// a hero's model turning in a window of the screen: the packs' and the shop's cameras (indexes 0 and 1), drawing
	// the layer that the view's tag sticker gives the model spawned at "CharacterSpawn"
	static void Hero3DView()
	{
		string path = App.uiPath + "Hero3DView.prefab";
		GameObject prefab = Asset(path);
		prefab.AddComponent<LayerTagSticker>();
		Hero3DView view = prefab.AddComponent<Hero3DView>();
		view.cameras = new Camera[] { Child(prefab, "PacksCamera", path).AddComponent<Camera>(), Child(prefab, "ShopCamera", path).AddComponent<Camera>() };
		view.lights = new Light[0];
		view.background = Child(prefab, "Background", path);
		view.spawnPoint = Child(prefab, "CharacterSpawn", path);
	}

	// a hero's card: the full portrait, with the card's buttons in front of its bottom edge
	static void HeroesGridCell()
	{
		HeroesGridCell cell = Wired<HeroesGridCell>("HeroesGridCell");
		cell.leftButton.transform.localPosition = new Vector3(-70, -110, -10);
		cell.middleButton.transform.localPosition = new Vector3(0, -110, -10);
		cell.rightButton.transform.localPosition = new Vector3(70, -110, -10);
		cell.debugButton.transform.localPosition = new Vector3(0, 110, -10);
		foreach (CustomButton button in new CustomButton[] { cell.leftButton, cell.middleButton, cell.rightButton })
		{
			button.uiButton.width = 60;
			button.uiButton.height = 40;
		}
		// each plate's text shown and hidden with the plate, as the card's state has it
		Inside(cell.pricePlate, cell.priceText);
		Inside(cell.ribbon.gameObject, cell.ribbonText);
		Inside(cell.levelPlate, cell.levelValue);
		Inside(cell.prevLevelPlate, cell.prevLevelValue);
		Inside(cell.messageOverlay, cell.messageText);
		Inside(cell.timerPlate, cell.timerValue);
		Inside(cell.unlockMessage, cell.unlockPartyLevelText);
		UIButton portrait = Wired<HeroFullPortrait>("HeroesPortraits/HeroFull").GetComponent<UIButton>();
		portrait.width = 220;
		portrait.height = 280;
	}

	// the skills tree on the left, between its anchors, a skill's round (passive) or square button each, its rank on
	// the rank plate; the skill's upgrade and the tree's reset buttons on the right, the upgrade with its texts on the
	// plate that the screen hides for a locked or max-ranked skill, whose texts are on the plate shown instead
	static void SkillsTreeScreen()
	{
		SkillsTreeScreenGUI gui = Wired<SkillsTreeScreenGUI>("SkillsTreeScreen");
		gui.skillTree.upperLeftAnchor.localPosition = new Vector3(-700, 400, 0);
		gui.skillTree.lowerRightAnchor.localPosition = new Vector3(100, -400, 0);
		gui.upgradeButton.transform.localPosition = new Vector3(600, -200, 5);
		gui.resetButton.transform.localPosition = new Vector3(600, -450, 5);
		Inside(gui.upgradePlate, gui.upgradeCaption, gui.upgradeDescription, gui.upgradeButton);
		Inside(gui.overridePlate, gui.overrideCaption, gui.overrideDescription);
		foreach (string name in new string[] { "TreeSkill_Round", "TreeSkill_Quad" })
		{
			TreeSkillGUI skill = Wired<TreeSkillGUI>(name);
			Inside(skill.rankPlate, skill.rankValue);
		}
	}

	static void HeroesGridScreen()
	{
		HeroesGridGUI gui = Wired<HeroesGridGUI>("HeroesGridScreen");
		gui.partyRibbon.gameObject.AddComponent<PackedSprite>().width = 600;
		// the heroes' cards scroll sideways over the screen's middle
		gui.heroesGrid.Grid.orientation = UIScrollList.ORIENTATION.HORIZONTAL;
		gui.heroesGrid.Grid.viewableArea = new Vector2(UIScreen.GetEZWidth(), 800);
		// the party's portraits are laid out from the screen's bottom left corner
		GameObject corner = Child(gui.gameObject, "BottomLeft", App.uiPath + "HeroesGridScreen.prefab");
		corner.transform.localPosition = BottomLeft();
		gui.partyRibbon.transform.parent = corner.transform;
		UILayer(gui.transform);
	}

	// the UI prefab at App.uiPath + name, holding the component T with its fields wired
	static T Wired<T>(string name) where T : Component
	{
		string path = App.uiPath + name + ".prefab";
		GameObject prefab = Asset(path);
		T component = prefab.GetComponent<T>();
		if (component == null)
		{
			component = (T)Part(prefab, typeof(T));
			Wire(component, path, 0);
		}
		UILayer(prefab.transform);
		return component;
	}

	// parts that the code shows and hides with a panel of theirs (a plate, a badge) moved inside it, where they were
	static void Inside(GameObject panel, params Component[] parts)
	{
		foreach (Component part in parts) part.transform.parent = panel.transform;
	}

	// the component on the object, with those it goes with in a prefab: a renderer with every sprite and button,
	// a sized button with every button processor, a viewable area for every scroll list
	static Component Part(GameObject go, Type type)
	{
		Component existing = go.GetComponent(type);
		if (existing != null) return existing;
		if (go.GetComponent<Renderer>() == null && (typeof(SpriteRoot).IsAssignableFrom(type) || typeof(SpriteText).IsAssignableFrom(type)
			|| type == typeof(ButtonProcessor) || type == typeof(CustomButton) || type == typeof(HeroFullPortrait)))
		{
			go.AddComponent<MeshRenderer>();
		}
		if (type == typeof(CustomButton) || type == typeof(HeroFullPortrait)) Part(go, typeof(ButtonProcessor));
		if (type == typeof(ButtonProcessor) || typeof(UIButton).IsAssignableFrom(type))
		{
			UIButton button = go.GetComponent<UIButton>() ?? go.AddComponent<UIButton>();
			if (button.width == 0) button.width = 100;
			if (button.height == 0) button.height = 100;
			// one button an object: the field's is the one its processor and the taps use
			if (type == typeof(UIButton)) return button;
		}
		Component added = go.AddComponent(type);
		UIScrollList list = added as UIScrollList;
		if (list != null) list.viewableArea = new Vector2(600, 800);
		return added;
	}

	// the component's public fields that the prefab wires: each a blank child named after the field, holding the
	// field's component (itself wired, if it is the game's own)
	static void Wire(Component component, string path, int depth)
	{
		foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			Type type = field.FieldType;
			object value = field.GetValue(component);
			if (type == typeof(GameObject) || type == typeof(Transform) || typeof(Component).IsAssignableFrom(type))
			{
				if (value as UnityEngine.Object != null || type.IsAbstract && type != typeof(SpriteRoot)) continue;
				string name = char.ToUpper(field.Name[0]) + field.Name.Substring(1);
				GameObject child = Child(component.gameObject, name, path);
				child.transform.localPosition = new Vector3(0, 0, 10);
				if (type == typeof(GameObject)) field.SetValue(component, child);
				else if (type == typeof(Transform)) field.SetValue(component, child.transform);
				else
				{
					Component part = Part(child, type == typeof(SpriteRoot) ? typeof(PackedSprite) : type);
					if (type == typeof(ButtonProcessor) || type == typeof(CustomButton)) Child(child, "Text", path + "/" + name).AddComponent<SpriteText>();
					field.SetValue(component, part);
					if (depth < 3 && IsGameBehaviour(type)) Wire(part, path + "/" + name, depth + 1);
				}
			}
			else if (value == null && type.IsArray && typeof(UnityEngine.Object).IsAssignableFrom(type.GetElementType()))
			{
				field.SetValue(component, Array.CreateInstance(type.GetElementType(), 0));
			}
			else if (value == null && typeof(IList).IsAssignableFrom(type) && !type.IsArray && type.GetConstructor(Type.EmptyTypes) != null)
			{
				field.SetValue(component, Activator.CreateInstance(type));
			}
		}
	}

	// the game's own behaviours (not the UI package's sprites, texts, buttons and lists)
	static bool IsGameBehaviour(Type type)
	{
		return typeof(MonoBehaviour).IsAssignableFrom(type) && !typeof(SpriteRoot).IsAssignableFrom(type) && !typeof(SpriteText).IsAssignableFrom(type)
			&& !typeof(ControlBase).IsAssignableFrom(type) && type != typeof(UIScrollList) && type != typeof(UIListItemContainer)
			&& type != typeof(ButtonProcessor);
	}
}
