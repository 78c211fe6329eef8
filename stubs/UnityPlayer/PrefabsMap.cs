// Stands in for the Unity player's built prefabs of the world map: the bars and views the map shows over its tokens,
// the hero's path, the hero token and the map's dialogs, with the code's own components wired as the prefabs wire
// their public fields and the blank named children the code finds. No art.
using System.Collections.Generic;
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

	// the heroes and store buttons at the bottom right of the map, lined up by the aligner, and the heroes
	// button's counter of unspent skill points
	static void OnMapButtonsBar()
	{
		string path = App.uiPath + "OnMapButtonsBar.prefab";
		GameObject prefab = Asset(path);
		OnMapButtonsBar bar = prefab.AddComponent<OnMapButtonsBar>();
		GameObject row = Child(prefab, "Buttons", path);
		row.transform.localPosition = new Vector3(Screen.width / 2f - MapButtonSize * 1.5f, -Screen.height / 2f + MapButtonSize / 2f, 50);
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

	// the stars collected of all the map's, at the top left
	static void OnMapStarsCounter()
	{
		string path = App.uiPath + "OnMapStarsCounter.prefab";
		GameObject prefab = Asset(path);
		GameObject counter = Child(prefab, "Counter", path);
		counter.transform.localPosition = new Vector3(-Screen.width / 2f + 100, Screen.height / 2f - 150, 50);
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
		popup.portraitOffset.localPosition = new Vector3(-Screen.width / 2f + 100, 0, 0);
		ButtonProcessor button = Button(panel, "ContinueButton", path);
		UIButton continueButton = button.GetComponent<UIButton>();
		continueButton.width = Screen.width;
		continueButton.height = 200;
		popup.continueButton = button.transform;
	}
}
