/*
 * Shows short-lived floating captions and loot views on screen through one lazily created shared
 * instance. Each static Add method clones a prefab through GameObjectCache, applies the Style
 * picked by its UIFloatingStyle value and registers the result in _floatings. The app's per-frame
 * update event drives Update, which ticks each live floating. When a floating raises OnFinish, its
 * slot is nulled and the object goes back to GameObjectCache, and the next Update drops the empty
 * slot.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Random = UnityEngine.Random;
using System.Linq;


public class UIFloatingManager {

	protected GameObject _floatingTextPrefabRef;
	protected GameObject _floatingItemPrefabRef;

	/// <summary>
	/// SetupNewUIFloating looks these up by the integer value of UIFloatingStyle, so the order of
	/// these 22 entries decides which look each style gets. Inserting or removing an entry shifts
	/// every later style, and a value of 22 or more throws IndexOutOfRangeException.
	/// </summary>
	protected readonly Style[] TextConfigs = new Style[]{
		
		new Style()
		{
			scale = 1f,
			timeActive = .7f,
			fadingStartTime = .5f,
			color = Color.red,
			velocity = new Vector3(0, 64, 0),
			useShadow = true,
		},
		new Style()
		{
			scale = 1f,
			timeActive = .7f,
			fadingStartTime = .5f,
			color = new Color(1f, .5f, 0f, 1f),
			velocity = new Vector3(0, 64, 0),
			useShadow = true,
		},
		new Style()
		{
			scale = 1f,
			timeActive = .7f,
			fadingStartTime = .5f,
			color = Color.green,
			velocity = new Vector3(0, 64, 0),
			useShadow = true,
		},
		new Style()
		{
			scale = 1.3f,
			timeActive = 2f,
			fadingStartTime = 1.5f,
			color = Color.magenta,
			velocity = new Vector3(0, 45, 0),
			useShadow = true,
		},
		new Style()
		{
			scale = 1.3f,
			timeActive = 2f,
			fadingStartTime = 1.5f,
			color = Color.cyan,
			velocity = new Vector3(0, 45, 0),
			useShadow = true,
		},
		new Style()
		{
			scale = 1f,
			timeActive = 1f,
			fadingStartTime = .5f,
			color = Color.white,
			velocity = new Vector3(0, 64, 0),
			useShadow = true,
		},

		new Style()
		{
			scale = 1f,
			timeActive = 1f,
			fadingStartTime = .5f,
			color = new Color(0.8f, 0.8f, 0.8f, 1f),
			velocity = new Vector3(0, 64, 0),
			useShadow = true,
		},
		new Style()
		{
			scale = 2f,
			timeActive = 2f,
			fadingStartTime = 1.5f,
			color = new Color(0.365f, .686f, .717f, 1f),
			velocity = new Vector3(0, 0, 0),
			useShadow = true,
		},
		new Style()
		{
			scale = 1.8f,
			timeActive = 2f,
			fadingStartTime = 1.5f,
			color = new Color(0.9f, 0.9f, 0.9f, 1f),
			velocity = new Vector3(0, 0, 0),
			useShadow = true,
		},
		new Style()
		{
			scale = 1f,
			timeActive = 1f,
			fadingStartTime = 2.5f,
			color = Color.white,
			velocity = new Vector3(0, 64, 0),
			useShadow = true,
		},
		new Style()
		{
			scale = 1f,
			timeActive = 1f,
			fadingStartTime = 2.5f,
			color = Color.blue,
			velocity = new Vector3(0, 64, 0),
			useShadow = true,
		},
		new Style()
		{
			scale = 2.7f,
			timeActive = 1f,
			fadingStartTime = 2f,
			color = Color.white,
			velocity = new Vector3(0, 0, 0),
			useShadow = true,
		},
		new Style()
		{
			scale = 2.7f,
			timeActive = 1f,
			fadingStartTime = 2f,
			color = Color.red,
			velocity = new Vector3(0, 0, 0),
			useShadow = true,
		},
		new Style()
		{
			scale = 2.7f,
			timeActive = 1f,
			fadingStartTime = 2f,
			color = Color.green,
			velocity = new Vector3(0, 0, 0),
			useShadow = true,
		},
		new Style()
		{
			scale = 1.6f,
			timeActive = 2f,
			fadingStartTime = 1.5f,
			color = new Color(.545f, .545f, .545f, 1),
			velocity = new Vector3(0, 0, 0),
			useShadow = true,
		},
		new Style()
		{
			scale = 1.7f,
			timeActive = 2.1f,
			fadingStartTime = 1.5f,
			color = new Color(0, .686f, .109f, 1),
			velocity = new Vector3(0, 0, 0),
			useShadow = true,
		},
		new Style()
		{
			scale = 1.8f,
			timeActive = 2.2f,
			fadingStartTime = 1.5f,
			color = new Color(.365f, .686f, .717f, 1),
			velocity = new Vector3(0, 0, 0),
			useShadow = true,
		},
		new Style()
		{
			scale = 2f,
			timeActive = 2.3f,
			fadingStartTime = 1.5f,
			color = new Color(.76f, .172f, .882f, 1),
			velocity = new Vector3(0, 0, 0),
			useShadow = true,
		},
		new Style()
		{
			scale = 2.3f,
			timeActive = 2.5f,
			fadingStartTime = 1.5f,
			color = new Color(.949f, 0.364f, 0.043f, 1),
			velocity = new Vector3(0, 0, 0),
			useShadow = true,
		},
		new Style()
		{
			scale = 1f,
			timeActive = 2f,
			fadingStartTime = 1.5f,
			color = Color.yellow,
			velocity = new Vector3(0, 64, 0),
			useShadow = true,
		},
		new Style()
		{
			scale = 1.2f,
			timeActive = 4f,
			fadingStartTime = 1f,
			color = Color.white,
			velocity = new Vector3(0, 32, 0),
			useShadow = true,
		},
		new Style()
		{
			scale = 1.5f,
			timeActive = 4f,
			fadingStartTime = 1f,
			color = Color.yellow,
			velocity = new Vector3(0, 32, 0),
			useShadow = true,
		},
	};

	/// <summary>
	/// Live floatings in creation order. A finished one leaves a null slot here until the next
	/// Update removes it.
	/// </summary>
	protected List<UIFloating> _floatings = new List<UIFloating>(16);
	protected string _floatingTextPrefabName = "ScreenText";
	protected string _floatingItemPrefabName = "LootView";

	/// <summary>
	/// Runs once, from Instance(). Both prefabs are loaded up front, and hooking Update to the
	/// app's per-frame event is what keeps the floatings moving.
	/// </summary>
	protected UIFloatingManager()
	{
		_floatingTextPrefabRef = AssetBundlesUtils.LoadPrefab(App.uiPath + _floatingTextPrefabName);
		_floatingItemPrefabRef = AssetBundlesUtils.LoadPrefab(App.uiPath + _floatingItemPrefabName);
		App.Instance().unityApplication.OnUpdate += Update;
	
	}

	protected static UIFloatingManager _instance = null;
	~UIFloatingManager()
	{
	}

	public static UIFloatingManager Instance()
	{
		// Creates the instance on the first call, and every static Add method goes through here.
		return _instance ?? (_instance = new UIFloatingManager());
	}

	protected void SetupNewUIFloating(UIFloating uiFloating, Vector3 position, UIFloatingStyle style)
	{
		Style config = TextConfigs[(int)style];
		uiFloating.SetStyle(config);
		// The caller's z is discarded and set to the UI camera's z plus 60, so only the x and y of
		// the passed position matter.
		position.z = App.Instance().uiCamera.transform.position.z + 60;
		uiFloating.position = position;
		// This pairs with the unsubscribe in Handle_ScreenTextFinished, so an object handed back
		// to GameObjectCache does not keep this handler attached.
		uiFloating.OnFinish += Handle_ScreenTextFinished;		
		_floatings.Add(uiFloating);
	}

	protected void AddTextInternal(string text, Vector3 position, UIFloatingStyle style)
	{
		GameObject go = GameObjectCache.Instantiate(_floatingTextPrefabRef);
		UIFloating uiFlot = go.GetComponent<UIFloating>();
		SetupNewUIFloating(uiFlot, position, style);
		uiFlot.captionText = text;
	}

	/// <summary>
	/// AddItem, AddCurrency and AddMoney share this. It styles and registers a LootView and returns
	/// it so the caller can set what it shows.
	/// </summary>
	protected LootView AddLootViewInternal(Vector3 position, UIFloatingStyle style)
	{
		GameObject go = GameObjectCache.Instantiate(_floatingItemPrefabRef);
		LootView lootView = go.GetComponent<LootView>();
		SetupNewUIFloating(lootView, position, style);
		return lootView;
	}

	public static void AddText(string text, Vector3 position, UIFloatingStyle style)
	{
        Instance().AddTextInternal(text, position, style);
	}

	public static void AddItem(ItemRef item, Vector3 position, UIFloatingStyle style)
	{
		LootView lootView = Instance().AddLootViewInternal(position, style);
		lootView.SetItem(item);
	}

	public static void AddCurrency(PlayerData.Currency currency, Vector3 position, UIFloatingStyle style )
	{
		LootView lootView = Instance().AddLootViewInternal(position,style);
		lootView.SetCurrency(currency);
	}
	
	public static void AddMoney(bool isHard, int quantity, Vector3 position, UIFloatingStyle style)
	{
		LootView lootView = Instance().AddLootViewInternal(position,style);
		lootView.SetMoney(isHard,quantity);
	}

	public void Handle_ScreenTextFinished(UIFloating floating)
	{
		// The slot is nulled rather than removed so that indices stay stable if this runs during
		// Update's loop, and Update removes the null later. A floating that is not in the list is
		// still unsubscribed and destroyed.
		int index = _floatings.IndexOf(floating);
		if (index >= 0 && index < _floatings.Count)
		{
			_floatings[index] = null;
		}
		floating.OnFinish -= Handle_ScreenTextFinished;
		GameObjectCache.Destroy(floating.gameObject);
	}
	
	public void Update()
	{
		float dt = Time.deltaTime;
		
		if (_floatings.Count == 0)
			return;
		for(int i=0; i < _floatings.Count;i++) {
			if(_floatings[i] == null) {
				// The i-- makes the loop recheck the same index, which now holds the next item.
				// With [A, null, B], removing at 1 sets i to 0, the increment brings it back to 1,
				// and B is ticked rather than skipped.
				_floatings.RemoveAt(i--);
			} else {
				_floatings[i].Tick(dt);
			}
			
		}
	}


	/// <summary>
	/// SetStyle receives a copy of the TextConfigs entry because this is a struct, so changes made
	/// to it there do not alter the table.
	/// </summary>
	public struct Style
	{
		public float scale;
		public float timeActive;
		public float fadingStartTime;
		public Color color;
		public Vector3 velocity;
		public bool useShadow;
	}

	
}
