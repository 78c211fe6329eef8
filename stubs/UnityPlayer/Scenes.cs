// Stands in for the Unity player's scenes: each scene makes only the root objects that the code finds by name or
// type or that carry the code's own components, wired as the scene wires their public fields. No art. The objects
// are made inactive, wired, then activated (children first, the object that starts things last), so every field
// is set before Awake.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class Scenes
{
	const float ButtonWidth = 300f;
	const float ButtonHeight = 100f;

	static readonly List<GameObject> s_Made = new List<GameObject>();

	public static void RegisterAll()
	{
		EngineHost.RegisterScene("Boot", delegate { Build(BuildBoot); });
		EngineHost.RegisterScene("game", delegate { Build(BuildGame); });
		EngineHost.RegisterScene("gui", delegate { Prefabs.Gui(); });
		EngineHost.RegisterScene("GlobalMap", delegate { Build(BuildGlobalMap); });
		EngineHost.RegisterScene("empty", delegate { });
		// a battle's sceneId names the scene and its exported "<sceneId>_scene" configuration list
		foreach (string file in Directory.GetFiles(Path.Combine(EngineHost.AssetsRoot, "Assets", "Configs"), "*_scene.xml", SearchOption.AllDirectories))
		{
			string sceneId = Path.GetFileName(file).Substring(0, Path.GetFileName(file).Length - "_scene.xml".Length);
			EngineHost.RegisterScene(sceneId, delegate { Build(delegate { BuildBattle(sceneId); }); });
		}
		Prefabs.PrepareAll();
	}

	static void Build(System.Action build)
	{
		s_Made.Clear();
		build();
		for (int i = s_Made.Count - 1; i >= 0; i--)
		{
			s_Made[i].active = true;
		}
		s_Made.Clear();
	}

	static GameObject Make(string name, GameObject parent, Vector3 localPosition)
	{
		GameObject go = new GameObject(name);
		go.active = false;
		if (parent != null)
		{
			go.transform.parent = parent.transform;
		}
		go.transform.localPosition = localPosition;
		s_Made.Add(go);
		return go;
	}

	static GameObject Make(string name, GameObject parent)
	{
		return Make(name, parent, Vector3.zero);
	}

	// an orthographic camera over the UI plane z = 0, centred on the screen, as high as the EZ GUI's UI units (1280)
	static GameObject MakeUICamera(string name)
	{
		GameObject go = Make(name, null, new Vector3(0, 0, -500));
		Camera camera = go.AddComponent<Camera>();
		camera.orthographic = true;
		camera.orthographicSize = UIScreen.EZ_CAMERA_SIZE;
		camera.nearClipPlane = 0.3f;
		camera.farClipPlane = 1000f;
		camera.depth = 10;
		camera.cullingMask = 1 << UIContext.UI_LAYER_ID;
		camera.clearFlags = CameraClearFlags.Depth;
		return go;
	}

	static GameObject MakeUI(string name, GameObject parent, Vector3 localPosition)
	{
		GameObject go = Make(name, parent, localPosition);
		go.layer = UIContext.UI_LAYER_ID;
		return go;
	}

	static SpriteText MakeText(string name, GameObject parent, Vector3 localPosition)
	{
		return MakeUI(name, parent, localPosition).AddComponent<SpriteText>();
	}

	static UIButton MakeButton(string name, GameObject parent, Vector3 localPosition)
	{
		GameObject go = MakeUI(name, parent, localPosition);
		UIButton button = go.AddComponent<UIButton>();
		button.width = ButtonWidth;
		button.height = ButtonHeight;
		go.AddComponent<ButtonProcessor>();
		MakeText("Text", go, new Vector3(0, 0, -1));
		return button;
	}

	// --- Boot: BootDevice and Boot on one object, Boot.BootGui leading to the boot screen's GUI ---

	static void BuildBoot()
	{
		GameObject bootObject = Make("Boot", null);
		bootObject.AddComponent<BootDevice>();
		Boot boot = bootObject.AddComponent<Boot>();

		Make("UIManager", null).AddComponent<UIManager>();
		MakeUICamera("BootCamera");

		GameObject guiObject = MakeUI("BootGUI", null, new Vector3(0, 0, 100));
		BootGUI gui = guiObject.AddComponent<BootGUI>();
		boot.BootGui = gui;

		gui.Dlg = MakeUI("Dlg", guiObject, Vector3.zero);
		gui.DlgCaption = MakeText("DlgCaption", gui.Dlg, new Vector3(0, 200, 0));
		gui.DlgMessage = MakeText("DlgMessage", gui.Dlg, new Vector3(0, 50, 0));
		gui.DlgBtnLeft = MakeButton("DlgBtnLeft", gui.Dlg, new Vector3(-350, -150, 0));
		gui.DlgBtnRight = MakeButton("DlgBtnRight", gui.Dlg, new Vector3(350, -150, 0));
		gui.DlgBtnMiddle = MakeButton("DlgBtnMiddle", gui.Dlg, new Vector3(0, -150, 0));

		gui.LoadingLabel = MakeText("LoadingLabel", guiObject, new Vector3(0, -Screen.height / 2f + 80, 0));
		MakeUI("Sprite", gui.LoadingLabel.gameObject, Vector3.zero).AddComponent<SimpleSprite>();
	}

	// --- game: the object with App and the components App.Init takes from it, the UI camera and the UI manager ---

	static void BuildGame()
	{
		GameObject game = Make("game", null);
		game.AddComponent<Resident>();
		game.AddComponent<SoundManager>();
		game.AddComponent<InputAdapter>();
		game.AddComponent<GlobalTimers>();
		game.AddComponent<DialogsQueue>();
		game.AddComponent<OnScreenLog>();
		game.AddComponent<FpsCounter>();
		game.AddComponent<App>();

		GameObject uiManager = Make("UIManager", null);
		uiManager.AddComponent<Resident>();
		uiManager.AddComponent<UIManager>();

		GameObject uiCamera = MakeUICamera("UICamera");
		uiCamera.AddComponent<Resident>();
		Make("OptionsAnchor", uiCamera, new Vector3(Screen.width / 2f - 100, Screen.height / 2f - 100, 500));
		Make("AbilitiesAnchor", uiCamera, new Vector3(-Screen.width / 2f, -Screen.height / 2f + 200, 500));
		// shown only while a load locks the UI
		GameObject locker = Make("UILocker", uiCamera, new Vector3(0, 0, 400));
		locker.AddComponent<UILocker>();
		s_Made.Remove(locker);
	}

	// --- GlobalMap: the fog of war and the tokens baked into the map scene, at their exported scene paths ---

	static void BuildGlobalMap()
	{
		// the fog's grid over the ground
		FogOfWarBase fog = Make("FogOfWar", null).AddComponent<FogOfWarBase>();
		fog.worldOrigin = new Vector2(-100, -100);
		fog.worldSize = new Vector2(200, 200);

		List<EntityConfiguration> map;
		Factory.LoadEntityConfigurationList(out map, "map");
		foreach (EntityConfiguration cfg in map)
		{
			Token.Configuration token = cfg as Token.Configuration;
			if (token == null || token.type != Token.TokenType.BakedToScene || string.IsNullOrEmpty(token.scenePath))
			{
				continue;
			}
			GameObject go = MakePath(token.scenePath);
			if (token.location != null)
			{
				go.transform.position = token.location.position;
				go.transform.rotation = token.location.rotation3;
				go.transform.localScale = Vector3.one * token.location.scale;
			}
			// taps hit only tokens with a collider: the ground flat and wide, the camera's bounds below it, the rest
			// standing on the ground
			BoxCollider box = go.AddComponent<BoxCollider>();
			if (System.Array.IndexOf(token.tags, "Ground") >= 0) box.size = new Vector3(200, 0.1f, 200);
			else if (System.Array.IndexOf(token.tags, "CameraRestrict") >= 0) box.size = new Vector3(100, 1, 100);
			else
			{
				box.size = new Vector3(4, 4, 4);
				box.center = new Vector3(0, 2, 0);
			}
		}
	}

	static GameObject MakePath(string scenePath)
	{
		GameObject node = null;
		foreach (string part in scenePath.Trim('/').Split('/'))
		{
			Transform found = null;
			if (node != null)
			{
				found = node.transform.Find(part);
			}
			else
			{
				foreach (GameObject root in s_Made)
				{
					if (root.transform.parent == null && root.name == part)
					{
						found = root.transform;
					}
				}
			}
			node = found != null ? found.gameObject : Make(part, node);
		}
		return node;
	}

	// --- a battle scene: the dungeon and shadow cameras and, for each room and corridor, the "[id]" object whose
	// view controllers hold the camera and formation dummies that the flow resolver samples ---

	static void BuildBattle(string sceneId)
	{
		Prefabs.Battle();
		Make("DungeonCamera", null, new Vector3(0, 20, -20)).AddComponent<Camera>();
		Make("ShadowCamera", null, new Vector3(0, 30, 0)).AddComponent<Camera>().enabled = false;

		List<EntityConfiguration> scene;
		Factory.LoadEntityConfigurationList(out scene, sceneId + "_scene");
		Dictionary<string, GameObject> rooms = new Dictionary<string, GameObject>();
		foreach (EntityConfiguration cfg in scene)
		{
			if (cfg is DungeonRoom.Configuration)
			{
				rooms[cfg.id] = MakeRoom(scene, cfg.id);
			}
		}
		foreach (EntityConfiguration cfg in scene)
		{
			DungeonCorridor.Configuration corridor = cfg as DungeonCorridor.Configuration;
			if (corridor != null && corridor.roomsConnected.Length == 2 && rooms.ContainsKey(corridor.roomsConnected[0]))
			{
				MakeCorridor(corridor, rooms[corridor.roomsConnected[0]]);
			}
		}
	}

	// the middle of the room's spawns and areas, how far they reach from it, and the way its spawns face
	static Vector3 RoomCentre(List<EntityConfiguration> scene, string roomId, out float reach, out Quaternion facing)
	{
		Bounds bounds = new Bounds();
		bool any = false;
		facing = Quaternion.identity;
		foreach (EntityConfiguration cfg in scene)
		{
			Area.Configuration area = cfg as Area.Configuration;
			if (area == null || area.location == null || area.tags == null || System.Array.IndexOf(area.tags, roomId) < 0)
			{
				continue;
			}
			if (any) bounds.Encapsulate(area.location.position);
			else bounds = new Bounds(area.location.position, Vector3.zero);
			any = true;
			if (area is Spawn.Configuration) facing = area.location.rotation3;
		}
		reach = Mathf.Max(bounds.extents.x, bounds.extents.z) + 2f;
		return bounds.center;
	}

	// The sampled dummies are corrected by the resolver (cameras turned -90 degrees about Y, formations -90 about X),
	// so they are placed turned the other way. The camera looks down at 45 degrees from far enough to see the room.
	static void PlaceCamera(GameObject dummy, Vector3 target, float reach)
	{
		dummy.transform.position = target + new Vector3(0, 1, -1).normalized * (reach * 2.5f);
		dummy.transform.rotation = Quaternion.LookRotation(target - dummy.transform.position) * Quaternion.Euler(0, 90, 0);
	}

	static void PlaceFormation(GameObject dummy, Vector3 position, Quaternion facing)
	{
		dummy.transform.position = position;
		dummy.transform.rotation = facing * Quaternion.Euler(90, 0, 0);
	}

	// static poses held for PoseLength seconds (the camera paths are art), the first clip the view's default
	const float PoseLength = 2f;

	static void AddPoses(GameObject view, string[] clipNames, params string[] dummies)
	{
		Animation animation = view.AddComponent<Animation>();
		foreach (string clipName in clipNames)
		{
			AnimationClip clip = new AnimationClip();
			clip.name = clipName;
			foreach (string dummy in dummies)
			{
				clip.SetCurve(dummy, typeof(Transform), "localPosition.x", AnimationCurve.Linear(0, 0, PoseLength, 0));
			}
			animation.AddClip(clip, clipName);
			if (animation.clip == null) animation.clip = clip;
		}
	}

	static GameObject MakeRoom(List<EntityConfiguration> scene, string roomId)
	{
		float reach;
		Quaternion facing;
		Vector3 centre = RoomCentre(scene, roomId, out reach, out facing);
		GameObject room = Make("[" + roomId + "]", null, centre);

		GameObject view = Make("RoomView", room);
		RoomViewController roomView = view.AddComponent<RoomViewController>();
		roomView.animatedDummies.Add("Camera1");
		roomView.animatedDummies.Add("formation");
		PlaceCamera(Make("Camera1", view), centre, reach);
		PlaceFormation(Make("formation", view), centre, facing);
		AddPoses(view, new string[] { "room", "intro" }, "Camera1", "formation");

		GameObject intro = Make("IntroView", room);
		IntroViewController introView = intro.AddComponent<IntroViewController>();
		introView.animatedDummies.Add("Camera");
		introView.animatedDummies.Add("formation");
		PlaceCamera(Make("Camera", intro), centre, reach);
		PlaceFormation(Make("formation", intro), centre, facing);
		AddPoses(intro, new string[] { "intro" }, "Camera", "formation");
		return room;
	}

	// one chunk whose camera and formation stand at the first room's, where the corridor leaves it
	static void MakeCorridor(DungeonCorridor.Configuration corridor, GameObject fromRoom)
	{
		Transform roomCamera = fromRoom.transform.Find("RoomView/Camera1");
		Transform roomFormation = fromRoom.transform.Find("RoomView/formation");
		GameObject root = Make("[" + corridor.id + "]", null, fromRoom.transform.position);
		GameObject view = Make("TransitionView", root);
		TransitionViewController transition = view.AddComponent<TransitionViewController>();

		GameObject chunk = Make("Chunk", view);
		AnimatedDummies chunkDummies = chunk.AddComponent<AnimatedDummies>();
		chunkDummies.animatedDummies.Add("Camera");
		chunkDummies.animatedDummies.Add("formation");
		GameObject camera = Make("Camera", chunk);
		camera.transform.position = roomCamera.position;
		camera.transform.rotation = roomCamera.rotation;
		GameObject formation = Make("formation", chunk);
		formation.transform.position = roomFormation.position;
		formation.transform.rotation = roomFormation.rotation;
		AddPoses(chunk, new string[] { "transition" }, "Camera", "formation");
		transition.chain = new AnimatedDummies[] { chunkDummies };
	}
}
