// Stands in for the Unity player's built prefabs, for the few whose components the code takes: the engine
// stand-in loads every prefab as a blank placeholder GameObject (the same one each time), and here those
// placeholders get the code's own components, wired as the prefab wires their public fields, with blank children.
// No art.
using System.Collections.Generic;
using UnityEngine;

public static partial class Prefabs
{
	// each area's prefabs, in a file of its own (PrefabsUI.cs, PrefabsMap.cs, PrefabsShop.cs)
	static partial void PrepareUI();
	static partial void PrepareMap();
	static partial void PrepareShop();
	static partial void PrepareItems();

	public static void PrepareAll()
	{
		PrepareItems();
		PrepareUI();
		PrepareMap();
		PrepareShop();
		LoadingSplash();
		MapCamera();
		CombatUI();
		Selection();
		HealthBars();
		AbilityButton();
		TutorialWindow();
		TipWindow();
		WinLoseDialog();
		HeroPortrait();
		TutorialFinger();
		Floatings();
		foreach (string ui in new string[] { "LoadingSplash", "IAP/IAPDialog", "Hud/CombatUI", "AbilityButton", "TutorialWindow", "HeroesPortraits/HeroPortrait", "TutorialFinger", "ScreenText", "LootView" })
		{
			UILayer(Asset(App.uiPath + ui + ".prefab").transform);
		}
	}

	// what the UI camera draws and the UI manager's rays hit
	static void UILayer(Transform node)
	{
		node.gameObject.layer = UIContext.UI_LAYER_ID;
		foreach (Transform child in node)
		{
			UILayer(child);
		}
	}

	// the placeholder the game gets for the prefab at the asset path
	static GameObject Asset(string assetPath)
	{
		return (GameObject)Resources.LoadAssetAtPath(assetPath, typeof(GameObject));
	}

	// a blank child inside a prefab (itself a placeholder asset, so it is never in a scene)
	static GameObject Child(GameObject prefab, string name, string ownerPath)
	{
		GameObject child = Asset(ownerPath + "/" + name + ".prefab");
		child.transform.parent = prefab.transform;
		child.transform.localPosition = Vector3.zero;
		return child;
	}

	// Loader shows it on every level load.
	static void LoadingSplash()
	{
		string path = App.uiPath + "LoadingSplash.prefab";
		GameObject splash = Asset(path);
		LoadingGUI loading = splash.AddComponent<LoadingGUI>();
		loading.meter = Child(splash, "Meter", path).AddComponent<UIProgressBar>();
		loading.tipText = Child(splash, "TipText", path).AddComponent<SpriteText>();
		loading.blackTipText = Child(splash, "BlackTipText", path).AddComponent<SpriteText>();
		loading.background = Child(splash, "Background", path).AddComponent<SlicedSprite>();
		GameObject anchor = Child(splash, "SplashAnchor", path);
		loading.splashAnchor = anchor.transform;
		loading.splashImage = Child(anchor, "SplashImage", path).AddComponent<SimpleSprite>();
		loading.heroImage = Child(splash, "HeroImage", path).AddComponent<SimpleSprite>();
	}

	// MapCameraController takes its Camera.
	static void MapCamera()
	{
		Asset("Entities/Map/Cameras/MapCamera").AddComponent<Camera>();
	}

	// a button with its label, as EZGUI buttons are made
	static ButtonProcessor Button(GameObject prefab, string name, string ownerPath)
	{
		GameObject button = Child(prefab, name, ownerPath);
		button.AddComponent<UIButton>();
		Child(button, "Text", ownerPath + "/" + name).AddComponent<SpriteText>();
		return button.AddComponent<ButtonProcessor>();
	}

	// the battle's HUD that CombatInputResolver shows: the pause button and the heroes' revive buttons (none)
	static void CombatUI()
	{
		string path = App.uiPath + "Hud/CombatUI.prefab";
		GameObject prefab = Asset(path);
		ButtonProcessor pause = Button(prefab, "PauseButton", path);
		pause.transform.localPosition = new Vector3(Screen.width / 2f - 100, Screen.height / 2f - 100, 50);
		pause.GetComponent<UIButton>().width = pause.GetComponent<UIButton>().height = 100;
		Child(prefab, "ReviveButtons", path).AddComponent<HeroReviveButtons>().buttons = new HeroReviveButton[0];
	}

	// the marker under a selected actor, which Actor.View hides through its renderer
	static void Selection()
	{
		Asset(App.dungeonPath + "FXs/Common/selection.prefab").AddComponent<MeshRenderer>();
	}

	// the bars over heroes, monsters and bosses
	static void HealthBars()
	{
		foreach (HealthBar.Type type in new HealthBar.Type[] { HealthBar.Type.HERO, HealthBar.Type.MONSTER, HealthBar.Type.MONSTER_BOSS, HealthBar.Type.MONSTER_MINI_BOSS })
		{
			string path = App.dungeonPath + HealthBar.PrefabNameByType(type) + ".prefab";
			GameObject prefab = Asset(path);
			HealthBarController controller = prefab.AddComponent<HealthBarController>();
			controller.constraints = new HealthBarController.Constraints();
			controller.bar = Child(prefab, "Bar", path).AddComponent<UIProgressBar>();
			controller.bar.width = 100;
			controller.bar.height = 12;
		}
	}

	// a hero's ability button in the battle HUD; the UIButton it adds at run time hides the root's renderer
	static void AbilityButton()
	{
		string path = App.uiPath + "AbilityButton.prefab";
		GameObject prefab = Asset(path);
		prefab.AddComponent<MeshRenderer>();
		AbilityButton button = prefab.AddComponent<AbilityButton>();
		GameObject image = Child(prefab, "Image", path);
		image.AddComponent<MeshRenderer>();
		button.abilitySprite = image.AddComponent<SimpleSprite>();
		button.abilitySprite.width = 100;
		button.abilitySprite.height = 100;
		button.progressBar = Child(prefab, "Progress", path).AddComponent<UIProgressBar>();
		button.progressBar.width = 100;
		button.progressBar.height = 100;
		button.dragableArrow = Child(prefab, "DragableArrow", path).transform;
	}

	// Every hero's and monster's model, once the references are read: a blank model with a renderer, its mesh setup
	// and animation event handler, a collider as wide as its selection, and a blank clip of ModelClipLength seconds,
	// with its apply event half way, for each animation that the references and Actor.State name.
	const float ModelClipLength = 1f;

	public static void Battle()
	{
		Models();
		// The line drawn while a hero is dragged onto a target, the projectiles that ranged attacks, weapons and
		// abilities fire, and every other effect a blank one that ends at once.
		string lineId = App.Conf().globalEffects.selectionCombatLineEffectName;
		List<string> projectiles = ProjectileEffects();
		foreach (VFXRef vfx in Reference.GetList<VFXRef>())
		{
			GameObject fx = DungeonUtils.LoadFXPrefab(vfx);
			if (fx.GetComponent<LineController>() != null || fx.GetComponent<BaseFX>() != null || fx.GetComponent<Projectile>() != null) continue;
			if (vfx.id == lineId) fx.AddComponent<LineController>();
			else if (projectiles.Contains(vfx.id)) fx.AddComponent<Projectile>();
			else if (vfx.id.StartsWith("b_loot")) LootPickup(fx);
			else fx.AddComponent<BaseFX>();
		}
	}

	// the loot pickups that DungeonLootResolver.GetLootPrefab names ("b_loot<Type>"): blinked through their
	// renderer, tapped through their collider
	static void LootPickup(GameObject fx)
	{
		fx.AddComponent<MeshRenderer>();
		fx.AddComponent<SimpleBlinker>();
		fx.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
	}

	static List<string> ProjectileEffects()
	{
		List<string> ids = new List<string>();
		foreach (ClassMonsterRef monster in Reference.GetList<ClassMonsterRef>())
		{
			AddName(ids, monster.rangeAttackPrefabName);
		}
		foreach (ProjectileItemRef item in Reference.GetList<ProjectileItemRef>())
		{
			AddName(ids, item.projectileFx);
		}
		foreach (AbilityRef ability in Reference.GetList<AbilityRef>())
		{
			AddProjectiles(ids, ability.paramsAbility, ability.effects);
		}
		foreach (AttackRef attack in Reference.GetList<AttackRef>())
		{
			AddProjectiles(ids, attack.paramsAbility, attack.effects);
		}
		return ids;
	}

	// the effects that the "projectile" nodes of an ability's parameters name by their 1-based index "i"
	static void AddProjectiles(List<string> ids, System.Xml.XmlElement parameters, List<string> effects)
	{
		if (parameters == null || effects == null) return;
		foreach (System.Xml.XmlNode node in parameters.SelectNodes(".//projectile"))
		{
			System.Xml.XmlAttribute i = node.Attributes["i"];
			int index;
			if (i != null && int.TryParse(i.Value, out index) && 0 < index && index <= effects.Count) AddName(ids, effects[index - 1]);
		}
	}

	static void Models()
	{
		List<string> clips = new List<string>();
		foreach (System.Reflection.FieldInfo f in typeof(Actor.State).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
		{
			if (f.FieldType == typeof(string) && f.Name.EndsWith("_ANIMATION_NAME")) AddName(clips, (string)f.GetValue(null));
		}
		foreach (AbilityRef ability in Reference.GetList<AbilityRef>())
		{
			AddName(clips, ability.castAnimation);
		}
		foreach (ClassRef reference in Reference.GetList<ClassRef>())
		{
			foreach (System.Reflection.FieldInfo f in reference.GetType().GetFields())
			{
				if (f.FieldType == typeof(string) && f.Name.EndsWith("Animation")) AddName(clips, (string)f.GetValue(reference));
			}
		}
		foreach (ClassRef reference in Reference.GetList<ClassRef>())
		{
			foreach (string name in new string[] { reference.modelPrefabName, reference.modelPrefabName + "_intro" })
			{
				GameObject model = Asset(App.dungeonCharactersPath + name + ".prefab");
				if (model.GetComponent<Animation>() != null) continue;
				model.AddComponent<MeshRenderer>();
				model.AddComponent<CharacterMeshSetup>();
				model.AddComponent<ApplyAnimationEventHandler>();
				CapsuleCollider body = model.AddComponent<CapsuleCollider>();
				body.radius = reference.selectionSize;
				body.center = new Vector3(0, 1, 0);
				Animation animation = model.AddComponent<Animation>();
				foreach (string clipName in clips)
				{
					AnimationClip clip = new AnimationClip();
					clip.name = clipName;
					clip.SetCurve("", typeof(Transform), "localPosition.x", AnimationCurve.Linear(0, 0, ModelClipLength, 0));
					AnimationEvent apply = new AnimationEvent();
					apply.functionName = "OnAnimationEvent";
					apply.floatParameter = 0.5f;
					apply.time = ModelClipLength / 2;
					clip.AddEvent(apply);
					animation.AddClip(clip, clipName);
				}
			}
		}
	}

	static void AddName(List<string> names, string name)
	{
		if (!string.IsNullOrEmpty(name) && !names.Contains(name)) names.Add(name);
	}

	// the tutorial's message window, rolled in from the bottom of the screen; its continue button covers it
	static void TutorialWindow()
	{
		string path = App.uiPath + "TutorialWindow.prefab";
		GameObject prefab = Asset(path);
		TutorialWindow window = prefab.AddComponent<TutorialWindow>();
		GameObject panel = Child(prefab, "Panel", path);
		panel.transform.localPosition = new Vector3(0, 100, 0);
		window.showHidePanel = panel.AddComponent<UIPanelRoller>();
		window.showHidePanel.placement = UIPanelRoller.Placement.ScreenBottom;
		window.titleText = Child(panel, "TitleText", path).AddComponent<SpriteText>();
		window.descriptionText = Child(panel, "DescriptionText", path).AddComponent<SpriteText>();
		window.portraitOffset = Child(panel, "PortraitOffset", path).transform;
		window.portraitOffset.localPosition = new Vector3(-Screen.width / 2f + 100, 0, 0);
		ButtonProcessor button = Button(panel, "ContinueButton", path);
		UIButton continueButton = button.GetComponent<UIButton>();
		continueButton.width = Screen.width;
		continueButton.height = 200;
		window.continueButton = button.transform;
	}

	// the tip rolled in over the battle (the firelord's cue); its continue button covers the screen; its texts,
	// portrait and background roll in and out with its panel (placed off the screen by the background's height),
	// the portrait's picture hidden with the portrait
	static void TipWindow()
	{
		TipWindow tip = Wired<TipWindow>("TipWindow");
		UIButton continueButton = tip.continueButton.GetComponent<UIButton>();
		continueButton.width = Screen.width;
		continueButton.height = Screen.height;
		GameObject panel = tip.panel.gameObject;
		MoveInto(tip.background, panel, new Vector3(0, 0, 1));
		tip.background.width = 1600;
		tip.background.height = 240;
		MoveInto(tip.titleText, panel, new Vector3(0, 50, -1));
		MoveInto(tip.descriptionText, panel, new Vector3(0, 0, -1));
		MoveInto(tip.tapToContinueLabel, panel, new Vector3(0, -60, -1));
		MoveInto(tip.portrait.transform, panel, new Vector3(-700, 0, -1));
		MoveInto(tip.portraitSprite, tip.portrait, Vector3.zero);
	}

	// a part that the wiring left at the prefab's root, moved into the part that the code shows and hides it with
	static void MoveInto(Component part, GameObject owner, Vector3 localPosition)
	{
		part.transform.parent = owner.transform;
		part.transform.localPosition = localPosition;
	}

	// The battle's result dialog (won or lost): the fields' blank parts, the curves its steps play on its parts,
	// its four buttons (buttons[0] the store, [1] the inventory, [2] the heroes or restart, [3] revive) in a row
	// and the reward views it lists: money, gems, currencies, items and the party's XP portraits.
	static void WinLoseDialog()
	{
		WinLoseDialog dialog = Wired<WinLoseDialog>("Dialogs/WinLoseDialog");
		if (dialog.buttons.Count > 0) return;
		string path = App.uiPath + "Dialogs/WinLoseDialog.prefab";
		string[] ids = { "MiddleBtn", "LeftBtn", "RightBtn", "ReviveNow" };
		for (int i = 0; i < ids.Length; i++)
		{
			ButtonProcessor button = Button(dialog.gameObject, ids[i], path);
			UIButton uiButton = button.GetComponent<UIButton>();
			uiButton.width = 200;
			uiButton.height = 80;
			button.transform.localPosition = new Vector3(-330 + i * 220, -250, -1);
			dialog.buttons.Add(button.gameObject.AddComponent<DialogButton>());
			dialog.buttons[i].buttonID = ids[i];
			button.gameObject.AddComponent<UIAnimationCurves>();
		}
		dialog.closeButton.transform.localPosition = new Vector3(400, 250, -1);
		// the rewards above the title, the party's portraits below it; the rewards' and the statistics' titles in the
		// parts that the dialog's steps show, over their rows; the revive price and its currency on the revive button
		dialog.rewardItemsObject.transform.localPosition = dialog.rewardsList.transform.localPosition = new Vector3(0, 170, 10);
		dialog.partyHeroesObject.transform.localPosition = dialog.heroesAlligner.transform.localPosition = new Vector3(0, -120, 10);
		MoveInto(dialog.rewardText, dialog.rewardItemsObject, new Vector3(0, 85, -1));
		MoveInto(dialog.statisticsLabel, dialog.partyHeroesObject, new Vector3(0, 95, -1));
		GameObject revive = dialog.buttons[3].gameObject;
		MoveInto(dialog.revivePrice, revive, new Vector3(40, -22, -1));
		MoveInto(dialog.softMoneyIcon.transform, revive, new Vector3(-20, -22, -1));
		MoveInto(dialog.hardMoneyIcon.transform, revive, new Vector3(-20, -22, -1));
		foreach (GameObject part in new GameObject[] { dialog.titleObject, dialog.modalOverlayObject, dialog.backgroundObject, dialog.rewardItemsObject, dialog.partyHeroesObject, dialog.closeButton.gameObject })
		{
			if (part.GetComponent<UIAnimationCurves>() == null) part.AddComponent<UIAnimationCurves>();
		}
		dialog.rewardsList.scrollList.viewableArea = new Vector2(600, 120);
		Wired<MoneyItem>("MoneyItem");
		Wired<MoneyItem>("GemsItem");
		Wired<CurrencyViewSimple>("CurrencyViewSimple");
		Wired<ItemView>("ItemView");
		// a party hero's portrait, with the curves that its XP, training and death steps play on its parts
		HeroXpPortrait portrait = Wired<HeroXpPortrait>("HeroesPortraits/HeroXpPortrait");
		if (portrait.GetComponent<PackedSprite>() == null) portrait.gameObject.AddComponent<PackedSprite>().width = 120;
		foreach (GameObject part in new GameObject[] { portrait.xpProgressBar.gameObject, portrait.rightLevelPlate, portrait.leftLevelPlate, portrait.messageText.gameObject, portrait.darkOvelay, portrait.deadSymbol })
		{
			if (part.GetComponent<UIAnimationCurves>() == null) part.AddComponent<UIAnimationCurves>();
		}
		// each level on its plate, which the steps show and hide
		MoveInto(portrait.leftLevelText, portrait.leftLevelPlate, new Vector3(0, 0, -1));
		MoveInto(portrait.rightLevelText, portrait.rightLevelPlate, new Vector3(0, 0, -1));
		UILayer(dialog.transform);
	}

	// a hero's portrait button
	static void HeroPortrait()
	{
		string path = App.uiPath + "HeroesPortraits/HeroPortrait.prefab";
		GameObject prefab = Asset(path);
		prefab.AddComponent<MeshRenderer>();
		UIButton button = prefab.AddComponent<UIButton>();
		button.width = 150;
		button.height = 150;
		prefab.AddComponent<ButtonProcessor>();
		HeroPortraitStd portrait = prefab.AddComponent<HeroPortraitStd>();
		portrait.selection = Child(prefab, "Selection", path);
		portrait.selectionRenderer = portrait.selection.AddComponent<MeshRenderer>();
		portrait.buttonText = Child(prefab, "Text", path).AddComponent<SpriteText>();
		GameObject image = Child(prefab, "Portrait", path);
		image.AddComponent<MeshRenderer>();
		portrait.portrait = image.AddComponent<SimpleSprite>();
	}

	// the tutorial's pointing finger and its circle
	static void TutorialFinger()
	{
		string path = App.uiPath + "TutorialFinger.prefab";
		GameObject prefab = Asset(path);
		prefab.AddComponent<MeshRenderer>();
		prefab.AddComponent<PackedSprite>();
		TutorialFinger finger = prefab.AddComponent<TutorialFinger>();
		finger.circleTransform = Child(prefab, "Circle", path);
		finger.circleTransform.AddComponent<MeshRenderer>();
	}

	// the damage numbers and the loot that float up over the battle
	static void Floatings()
	{
		string text = App.uiPath + "ScreenText.prefab";
		GameObject screenText = Asset(text);
		screenText.AddComponent<ScreenText>().title = Child(screenText, "Title", text).AddComponent<SpriteText>();

		string loot = App.uiPath + "LootView.prefab";
		GameObject lootView = Asset(loot);
		LootView view = lootView.AddComponent<LootView>();
		view.title = Child(lootView, "Title", loot).AddComponent<SpriteText>();
		view.frame = Child(lootView, "Frame", loot).AddComponent<SlicedSprite>();
		view.image = Child(lootView, "Image", loot).AddComponent<SimpleSprite>();
	}
}
