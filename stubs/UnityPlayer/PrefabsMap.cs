// Stands in for the Unity player's built prefabs of the world map: the bars and views the map shows over its tokens,
// the hero's path, the hero token and the map's dialogs, with the code's own components wired as the prefabs wire
// their public fields and the blank named children the code finds. No art.
using UnityEngine;

public static partial class Prefabs
{
	const float MapButtonSize = 150f;

	static partial void PrepareMap()
	{
		MapStarsVisual();
		MapTimestamp();
		OnMapButtonsBar();
		OnMapStarsCounter();
		OnMapButtonPointer();
		MapPath();
		MapHeroToken();
		BottomPopup();
		OnMapStoryDialog();
		DifficultySelectionDialog();
		RewardPlate();
		MoneyItem("MoneyItem");
		MoneyItem("GemsItem");
		BattleStartDialog();
		HeroStartItem();
		HeroStartItemSmall();
		foreach (string ui in new string[] { "OnMapButtonsBar", "OnMapStarsCounter", "OnMapButtonPointer", "BottomPopup" })
		{
			UILayer(Asset(App.uiPath + ui + ".prefab").transform);
		}
	}

	// the stars of an encounter's mission, over its token
	static void MapStarsVisual()
	{
		string path = App.uiPath + "MapStarsVisual.prefab";
		GameObject prefab = Asset(path);
		prefab.AddComponent<MapStarsVisual>().starsMeter = Child(prefab, "StarsMeter", path).AddComponent<UIProgressBar>();
	}

	// the time left of a mission's or a mine's timer, over its token
	static void MapTimestamp()
	{
		string path = App.uiPath + "MapTimestamp.prefab";
		GameObject prefab = Asset(path);
		prefab.AddComponent<TimerTicker>().text = Child(prefab, "Text", path).AddComponent<SpriteText>();
	}

	// a square button of the map's bars
	static ButtonProcessor MapButton(GameObject owner, string name, string ownerPath, Vector3 position)
	{
		ButtonProcessor button = Button(owner, name, ownerPath);
		button.transform.localPosition = position;
		UIButton control = button.GetComponent<UIButton>();
		control.width = MapButtonSize;
		control.height = MapButtonSize;
		return button;
	}

	// the heroes and store buttons at the bottom right of the map, behind the dialogs, lined up by the aligner, and
	// the heroes button's counter of unspent skill points
	static void OnMapButtonsBar()
	{
		string path = App.uiPath + "OnMapButtonsBar.prefab";
		GameObject prefab = Asset(path);
		OnMapButtonsBar bar = prefab.AddComponent<OnMapButtonsBar>();
		GameObject row = Child(prefab, "Buttons", path);
		row.transform.localPosition = new Vector3(UIScreen.GetEZWidth() / 2f - MapButtonSize * 1.5f, -UIScreen.GetEZHeight() / 2f + MapButtonSize / 2f, 150);
		string rowPath = path + "/Buttons";
		bar.alligner = row.AddComponent<UISpritesAlligner>();
		bar.heroesButton = MapButton(row, "HeroesButton", rowPath, Vector3.zero);
		bar.storeButton = MapButton(row, "StoreButton", rowPath, Vector3.zero);
		bar.alligner.sprites.Add(bar.heroesButton.GetComponent<UIButton>());
		bar.alligner.sprites.Add(bar.storeButton.GetComponent<UIButton>());
		bar.DEBUG_storeButton = MapButton(prefab, "DEBUG_StoreButton", path, Vector3.zero);
		bar.heroesButtonCounter = Child(bar.heroesButton.gameObject, "Counter", rowPath + "/HeroesButton");
		bar.heroesButtonCounterValue = Child(bar.heroesButtonCounter, "Value", rowPath + "/HeroesButton/Counter").AddComponent<SpriteText>();
	}

	// the stars collected of all the map's, at the top left, behind the dialogs
	static void OnMapStarsCounter()
	{
		string path = App.uiPath + "OnMapStarsCounter.prefab";
		GameObject prefab = Asset(path);
		GameObject counter = Child(prefab, "Counter", path);
		counter.transform.localPosition = new Vector3(-UIScreen.GetEZWidth() / 2f + 100, UIScreen.GetEZHeight() / 2f - 150, 150);
		prefab.AddComponent<OnMapStarsCounter>().counter = counter.AddComponent<SpriteText>();
	}

	// the hint beside the heroes button when a hero's training is due or done
	static void OnMapButtonPointer()
	{
		string path = App.uiPath + "OnMapButtonPointer.prefab";
		GameObject prefab = Asset(path);
		OnMapButtonPointer pointer = prefab.AddComponent<OnMapButtonPointer>();
		pointer.label = Child(prefab, "Label", path).AddComponent<SpriteText>();
		pointer.background = Child(prefab, "Background", path).AddComponent<SlicedSprite>();
		pointer.curves = prefab.AddComponent<UIAnimationCurves>();
	}

	// the dots of the hero's way and the mark at its end, drawn from two quads' texture corners
	static void MapPath()
	{
		GameObject prefab = (GameObject)Resources.Load("MapPath");
		MapPathController path = prefab.AddComponent<MapPathController>();
		path.dotMeshReference = Quad("MapPathDot");
		path.targetMeshReference = Quad("MapPathTarget");
		path.material = new Material(Shader.Find("Diffuse"));
	}

	static Mesh Quad(string name)
	{
		Mesh quad = new Mesh();
		quad.name = name;
		quad.vertices = new Vector3[] { new Vector3(-1, 0, -1), new Vector3(-1, 0, 1), new Vector3(1, 0, -1), new Vector3(1, 0, 1) };
		quad.uv = new Vector2[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 0), new Vector2(1, 1) };
		quad.triangles = new int[] { 0, 1, 2, 2, 1, 3 };
		return quad;
	}

	// the party's token on the map, a blank model with a renderer
	static void MapHeroToken()
	{
		((GameObject)Resources.Load("Entities/Map/Heroes/MapHero")).AddComponent<MeshRenderer>();
	}

	// the message rolled in at the bottom of the screen (a city without missions, a guardian's word); its continue
	// button covers it
	static void BottomPopup()
	{
		string path = App.uiPath + "BottomPopup.prefab";
		GameObject prefab = Asset(path);
		BottomPopup popup = prefab.AddComponent<BottomPopup>();
		GameObject panel = Child(prefab, "Panel", path);
		panel.transform.localPosition = new Vector3(0, 100, 0);
		popup.transitionPanel = panel.AddComponent<UIPanelRoller>();
		popup.transitionPanel.placement = UIPanelRoller.Placement.ScreenBottom;
		popup.titleText = Child(panel, "TitleText", path).AddComponent<SpriteText>();
		popup.descriptionText = Child(panel, "DescriptionText", path).AddComponent<SpriteText>();
		popup.portraitOffset = Child(panel, "PortraitOffset", path).transform;
		popup.portraitOffset.localPosition = new Vector3(-UIScreen.GetEZWidth() / 2f + 100, 0, 0);
		ButtonProcessor button = Button(panel, "ContinueButton", path);
		UIButton continueButton = button.GetComponent<UIButton>();
		continueButton.width = UIScreen.GetEZWidth();
		continueButton.height = 200;
		popup.continueButton = button.transform;
	}

	// the story's cues over the map: a tap anywhere goes on, the skip button at the bottom left ends it; the "next"
	// hint is pinned through its group, the background fades by its curves
	static void OnMapStoryDialog()
	{
		OnMapStoryDialog dialog = Wired<OnMapStoryDialog>("Dialogs/OnMapStoryDialog");
		string path = App.uiPath + "Dialogs/OnMapStoryDialog.prefab";
		GameObject group = Child(dialog.gameObject, "MessageNextGroup", path);
		dialog.messageNext.transform.parent = group.transform;
		dialog.background.gameObject.AddComponent<UIAnimationCurves>();
		dialog.continueButton.gameObject.AddComponent<ButtonProcessor>();
		dialog.continueButton.width = UIScreen.GetEZWidth();
		dialog.continueButton.height = UIScreen.GetEZHeight();
		dialog.continueButton.transform.localPosition = new Vector3(0, 0, 20);
		dialog.skipButton.gameObject.AddComponent<ButtonProcessor>();
		dialog.skipButton.width = 200;
		dialog.skipButton.transform.localPosition = new Vector3(0, -UIScreen.GetEZHeight() / 2f + 100, 5);
		UILayer(dialog.transform);
	}

	// the buttons of a wired dialog, each with the button processor the code takes from it and its label
	static void Pressable(UIButton button, float width, Vector3 localPosition)
	{
		button.gameObject.AddComponent<ButtonProcessor>();
		button.width = width;
		button.transform.localPosition = localPosition;
	}

	// a mission's or a battle's dialog: the difficulties' plates in a row, start at the bottom right, close and exit at
	// the sides below the top bar; on the left, clear of the row, the lock plates' buttons and texts, each inside the
	// plate that the dialog shows for a cooldown, missing stars or a required hero; behind them all the dialog's
	// backdrop, so that a tap between its parts stays the dialog's and doesn't reach the map
	static void DifficultySelectionDialog()
	{
		DifficultySelectionDialog dialog = Wired<DifficultySelectionDialog>("Dialogs/DifficultySelectionDialog");
		float right = UIScreen.GetEZWidth() / 2f, bottom = -UIScreen.GetEZHeight() / 2f;
		UIButton backdrop = Child(dialog.gameObject, "Backdrop", App.uiPath + "Dialogs/DifficultySelectionDialog.prefab").AddComponent<UIButton>();
		backdrop.width = UIScreen.GetEZWidth();
		backdrop.height = UIScreen.GetEZHeight();
		backdrop.transform.localPosition = new Vector3(0, 0, 20);
		Pressable(dialog.startButton, 250, new Vector3(right - 200, bottom + 80, 5));
		Child(dialog.startButton.gameObject, "Text", App.uiPath + "Dialogs/DifficultySelectionDialog.prefab/StartButton").AddComponent<SpriteText>();
		Pressable(dialog.closeButton, 100, new Vector3(right - 80, -bottom - 250, 5));
		Pressable(dialog.exitButton, 100, new Vector3(-right + 80, -bottom - 250, 5));
		Pressable(dialog.speedUpButton, 200, new Vector3(-200, 0, 5));
		Pressable(dialog.starsRequiredButton, 200, new Vector3(-200, -100, 5));
		Pressable(dialog.heroRequiredButton, 200, new Vector3(-200, -200, 5));
		dialog.speedUpTimerText.transform.localPosition = new Vector3(-200, 60, 5);
		Inside(dialog.speedUpPlate, dialog.speedUpButton, dialog.speedUpTimerText);
		Inside(dialog.starsRequiredPlate, dialog.starsRequiredButton, dialog.starsRequiredText);
		Inside(dialog.heroRequiredLabels, dialog.heroRequiredClass);
		Inside(dialog.heroRequiredPlate, dialog.heroRequiredLabels.transform, dialog.heroRequiredButton);
		dialog.rewardsAlligner.transform.localPosition = new Vector3(350, 50, 5);
		Inside(dialog.selectDifficultyPlate, dialog.rewardsAlligner);
		UILayer(dialog.transform);
	}

	// a difficulty's plate: its sprite pressed to choose it, the skull that shows the difficulty, its rewards in a row
	static void RewardPlate()
	{
		RewardPlate plate = Wired<RewardPlate>("Dialogs/RewardPlate");
		PackedSprite sprite = (PackedSprite)Part(plate.gameObject, typeof(PackedSprite));
		sprite.width = 200;
		sprite.height = 300;
		Part(plate.gameObject, typeof(ButtonProcessor));
		UIButton button = plate.GetComponent<UIButton>();
		button.width = 200;
		button.height = 300;
		UILayer(plate.transform);
	}

	// the coins or gems of a reward
	static void MoneyItem(string name)
	{
		Wired<MoneyItem>(name);
	}

	// the party of four picked before the battle (each in its offset), the heroes to pick from in the list below,
	// start at the bottom right
	static void BattleStartDialog()
	{
		BattleStartDialog dialog = Wired<BattleStartDialog>("Dialogs/BattleStartDialog");
		string path = App.uiPath + "Dialogs/BattleStartDialog.prefab";
		float right = UIScreen.GetEZWidth() / 2f, bottom = -UIScreen.GetEZHeight() / 2f;
		for (int i = 0; i < 4; i++)
		{
			GameObject offset = Child(dialog.gameObject, "HeroOffset" + i, path);
			offset.transform.localPosition = new Vector3(-right + 150 + i * 220, 120, 5);
			dialog.heroesOffsets.Add(offset.transform);
		}
		dialog.heroesScroll.viewableArea = new Vector2(UIScreen.GetEZWidth(), 250);
		dialog.heroesScroll.transform.localPosition = new Vector3(0, -120, 5);
		Pressable(dialog.startButton, 250, new Vector3(right - 200, bottom + 80, 5));
		Pressable(dialog.backButton, 200, new Vector3(-right + 150, bottom + 80, 5));
		UILayer(dialog.transform);
	}

	static void HeroStartItem()
	{
		HeroStartItem item = Wired<HeroStartItem>("Dialogs/HeroStartItem");
		Part(item.gameObject, typeof(ButtonProcessor));
		Pressable(item.changeButton, 100, new Vector3(0, -120, -1));
		Pressable(item.buyButton, 100, new Vector3(0, -120, -2));
		UILayer(item.transform);
	}

	static void HeroStartItemSmall()
	{
		HeroStartItemSmall item = Wired<HeroStartItemSmall>("Dialogs/HeroStartItemSmall");
		Pressable(item.button, 200, Vector3.zero);
		Pressable(item.buyButton, 100, new Vector3(0, -80, -1));
		Pressable(item.extraButton, 100, new Vector3(0, 80, -1));
		// the levels and the timer each on the part that the item shows for its hero's state
		Inside(item.heroLeftLevelObject, item.heroLeftLevel);
		Inside(item.heroRightLevelObject, item.heroRightLevel);
		Inside(item.timerObject, item.timerText);
		UILayer(item.transform);
	}
}
