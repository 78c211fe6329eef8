using System;
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;


/// <summary>
/// UI context: loads the store config, caches shop prices into item references, picks the featured
/// item and switches between cached screens. StartUp runs as an async sequence, and isDone/progress
/// report it.
/// </summary>
public class UIContext : Context, IShopConfigProvider, ContextAsyncOperation
{

	private ShopConfig             _shopConfig;
	
	//	Кэшированные ссылки на объекты и компоненты, относящиеся к UI, но вообще находящиеся на сцентах движка игры
	private UIContextStartUpProfile _currentStartUpProfile;
	private readonly UIManager _uiManager; 			// менеджер ноды для UI в корневой сцене движка
	private Transform _uiCamera; 					// камера на сцене UI
	[HideInInspector] public bool backToMap;		// флаг выхода из UI на карту

	//	кешированные ссылки на основные объекты из префабов для UI
	private GameObject _topBar;				// главное меню текущего момента
	private GameObject _onMapButtonsBar;	// кнопки интерфейса при переходе на карту
	private GameObject _onMapStarsCounter;	// подсчёт оставшихся для закрытия врат звёзд
		
	// Выставленный на продажу в данный момент на полке новинки предмет
	private ItemShopItem          _featuredItem;
	private bool 				  _featuredItemInitialized = false;
	
	// Текущий показываемый экран.
	private UIScreen              _currentScreen;
	private List<string>          _avialableScreens = new List<string>();
	//	public properties
	public UIScreen 			  currentScreen {
		get {
			return _currentScreen;
		}
	}

	// Словарь экранов, из которых строится панель нижнего ряда и на которые можно переключиться 
	private Dictionary<string, UIScreen> _screensCache = new Dictionary<string, UIScreen>();
	
	// Экран с общевизуальными вещами для употребления и отображением в нём текущего героя.
	private SharedBackground      _sharedBackground;
	public ShopConfig            shopConfig {
		get {
			return _shopConfig;
		}
	}
	
	public SharedBackground      sharedBackground {
		get {
			return _sharedBackground;
		}
		private set{}
	}
	
	// Последний выбранный в списке героев в нижнем ряду герой.
	public bool heroesListBeenRolled;
	private Hero _currentHero;
	public bool debugStore;
	public bool debug {
		get {
			if (_currentStartUpProfile == null) return false;
				return _currentStartUpProfile.debugStore;
		}
	}
	
	public Hero currentHero {
		get {
			return _currentHero;
		}
		set {
			_currentHero = value;
			foreach (KeyValuePair<string, UIScreen> entry in _screensCache) {
				entry.Value.CurrentHeroChanged(value);
				
			}
			// Called after each screen has been notified. This requires _sharedBackground, which
			// exists only after StartUp loads it and is null after Shutdown.
			_sharedBackground.heroesButton.selectedHero = value;
		}
	}

	// Уровень максимальной открытой игроку вещи; при его повышении сбрасывается плашка новинки
	private int _itemUnockedLevel = 1;
	/// <summary>
	/// The setter only raises the level. Lower or equal values are ignored, and a raise drops the
	/// cached featured item so the next call picks one for the new level.
	/// </summary>
	public int itemUnlockedLevel {
		get {
			return _itemUnockedLevel;
		}
		set {
			if (_itemUnockedLevel < value) {
				_itemUnockedLevel = value;
				ResetFeaturedItem();
			}
		}
	}
	
	//	Группа процессов, постоянно работающих в контексте
	private MultiTypedList<GameProcess> processes = new MultiTypedList<GameProcess>();

	public static Color HCColour = new Color(0.3359375f, 0.6953125f, 0.6953125f);
	public static Color SCColour = Color.white;
	
	// идентификаторы слоёв физического уровня, исключительно для контекста интерфейса
	public static int UI_LAYER_ID = 11;
	public static int UI_DISABLE_LAYER_ID = 19;
	
	//	Флаги завершения асинхронной операции
	private bool _loadingFinished;
	private float _loadingProgress;
	public UIContext(App app) : base(app) {
		_uiManager = GameObject.Find("UIManager").GetComponent<UIManager>();
	}
	
	//	ContextAsyncOperation implementation
	public bool isDone {
		get {
			return _loadingFinished;
		}
	}

	public float progress {
		get {
			return _loadingProgress;
		}
	}

	public override Camera mainCamera {
		get {
			return _uiCamera != null ? _uiCamera.camera : null;
		}
	}
	
	//	Загрузка тяжёлых ресурсов
	private void LoadStore(bool debug) {
		if (debug) {
			var bytes = AssetBundlesUtils.LoadXmlTextBytes(App.configsPath, "store");
			var memStream = new MemoryStream(bytes, false);
			_shopConfig = ShopConfig.Load(memStream);
			memStream.Close();
		}
		else {
			var bytesShop = AssetBundlesUtils.LoadXmlTextBytes(App.configsPath, "store");
			var memShopStream = new MemoryStream(bytesShop, false);
			_shopConfig = ShopConfig.Load(memShopStream);
			memShopStream.Close();

			//	Загрузка и наложение переопределений поверх конфигурации, относящихся к магазину.
			var bytesOverride = AssetBundlesUtils.LoadXmlTextBytes(App.configsPath, "storeOverride");
			if (bytesOverride != null) {
				var memOverrideStream = new MemoryStream(bytesOverride, false);
				var shopOverride      = ShopOverride.Load(memOverrideStream);
				memOverrideStream.Close();

				var newShopConfig = _shopConfig.Override(shopOverride);
				_shopConfig = newShopConfig;
			}
		}
		
	}
	
	//	Кэширование цен из конфига магазина.
	private void CacheItemsPricesToRefs() {
		// Group index 4 is treated as the item store group. Every entry is cast to ItemShopItem,
		// and Reference.Find is expected to resolve its id.
		var category = shopConfig.groups[4];
		foreach (var reference in category.itemRefs) {
			var shopItem    = reference.item as ItemShopItem;
			var itemRef     = Reference.Find<ItemRef>(shopItem.id);
			// The overrides are written onto shared ItemRef objects, so anything reading those
			// refs later sees shop prices rather than base prices.
			itemRef.priceShopOverride    = shopItem.price;
			itemRef.currencyShopOverride = shopItem.currency;
		}
	}

	
	/// <summary>
	/// Builds the featured item candidates: featured items at exactly itemUnlockedLevel that at
	/// least one hero can equip, preferring ones not shown yet. Every exit writes
	/// currentFeaturedItem and sets the Core save flag.
	/// </summary>
	private ItemShopItem GenerateFeaturedItem() {
		var allowedFeaturedItems = new List<ItemShopItem>();
		var groupStore = shopConfig.groups[4];
		foreach (ShopConfigGroup.Reference iter in groupStore.itemRefs) {
			var item = iter.item as ItemShopItem;
			if(item.featured)
				allowedFeaturedItems.Add(item);
		}
		
		if (allowedFeaturedItems.Count == 0) { 
			app.coreCtx.analytics.currentFeaturedItem = string.Empty;
			app.saveFlags.Set(SaveManager.SaveType.Core);
			return null;
		}
		
		//	Удалим предметы не текущего уровня
		allowedFeaturedItems.RemoveAll(delegate(ItemShopItem shopItem) {
			var reference = Reference.Find<ItemRef>(shopItem.id);
			return reference.level != itemUnlockedLevel;
		});
		
		//	Удалим предметы, которые ни один герой не сможет одеть.
		allowedFeaturedItems.RemoveAll(delegate(ItemShopItem shopItem) {
			var equippedByCurrentHero = false;
			var reference = Reference.Find<ItemRef>(shopItem.id);
			foreach (var collectionHero in app.coreCtx.heroes) {
				if (collectionHero.CanEquipItem(reference)) {
					equippedByCurrentHero = true;
				}
			}
			return !equippedByCurrentHero;
		});
		
		//	Удалим предметы, которые уже были показаны игроку, если показано меньше, чем доступно
			if (app.coreCtx.analytics.usedFeaturedItemsIDs.Count < allowedFeaturedItems.Count) {
				allowedFeaturedItems.RemoveAll(shopItem => {
					return app.coreCtx.analytics.usedFeaturedItemsIDs.Contains(shopItem.id);
				});
			}
			else {
				//	Если все предметы уже были показаны, очищаем очередь показанных, чтобы начать заново.
				app.coreCtx.analytics.usedFeaturedItemsIDs.Clear();
			}
		
		//	Во избежание ошибки, когда два героя на новой главе могут одеть одну и ту же вещь, установим, что новинка
		//	может показаться только если все ранее могущие быть одетыми предметы уже одеты.
		var tempAllowedItems = new List<ItemShopItem>(allowedFeaturedItems);
		// This is a probe on a copy. Owned items are dropped from the real list only when at least
		// one unowned candidate exists, so the list never becomes empty through this step.
		tempAllowedItems.RemoveAll(delegate(ItemShopItem shopItem) {
			return Item.GetItemByID(app.coreCtx, shopItem.id) != null;
		});
		if (tempAllowedItems.Count > 0) {
			allowedFeaturedItems.RemoveAll(delegate(ItemShopItem shopItem) {
				return Item.GetItemByID(app.coreCtx, shopItem.id) != null;
			});
		}
			
		if (allowedFeaturedItems.Count > 0) {
			// The int overload of Random.Range excludes the max. With Count 3 it returns 0 or 1,
			// so the last candidate is never picked, and with Count 1 it returns 0.
			var randomIndex = UnityEngine.Random.Range(0, allowedFeaturedItems.Count - 1);
			ItemShopItem item = allowedFeaturedItems[randomIndex];
			// The chosen id is added to the shown history and stored as current, so the choice
			// survives a save and reload.
			app.coreCtx.analytics.usedFeaturedItemsIDs.Add(item.id);
			app.coreCtx.analytics.currentFeaturedItem = item.id;
			app.saveFlags.Set(SaveManager.SaveType.Core);
			return allowedFeaturedItems[randomIndex];
		}
		app.coreCtx.analytics.currentFeaturedItem = string.Empty;
		app.saveFlags.Set(SaveManager.SaveType.Core);
		return null;
	}

	/// <summary>
	/// Returns null when the feature is disabled. Otherwise it restores the saved featured item
	/// once per context lifetime, or generates a new one when none is cached.
	/// </summary>
	public ItemShopItem GetFeaturedItem() {
		if (!app.conf.featuredItemEnabled) 
			return null;
		
		// Restoration runs only on the first call with a saved id. If the id is no longer a
		// featured store item, a new item is generated instead.
		if (!_featuredItemInitialized && app.coreCtx.analytics.currentFeaturedItem != string.Empty) {
			//	Ищем предмет среди магазинных
			_featuredItemInitialized = true;
			var category = shopConfig.groups[4];
			foreach (var reference in category.itemRefs) {
				var shopItem    = reference.item as ItemShopItem;
				if (shopItem.id == app.coreCtx.analytics.currentFeaturedItem && shopItem.featured) {
					_featuredItem = shopItem;
					return _featuredItem;
				}
			}
			//	Создаём новый предмет, потому что его нет в выпущенном списке.
			_featuredItem = GenerateFeaturedItem();
		}
		else if (_featuredItem == null) {
			_featuredItem = GenerateFeaturedItem();
		}
		
		return _featuredItem;
	}
	
	public void ResetFeaturedItem(){
		_featuredItem = null;
	}

	public override string Name() {
		return "UI";
	}
	
	/// <summary>
	/// Order matters here. Prices are cached from the config loaded without overrides, and the
	/// screens must exist before StartUp queues their loading actions.
	/// </summary>
	public override void Initialize() {
		//	Загружаем конфиг, чтобы, например, брать цены оттуда. (не зависит от игрока)
		LoadStore(false);
		
		//	Перезаписываем цены с соответствующим уровнем в информации о предметах 
		CacheItemsPricesToRefs();
		
		//	Находим на сцене ссылку на камеру для последующей работы.
		_uiCamera  = GameObject.Find("UICamera").transform;
		       
		//	Создаём кэш экранов
		HeroesGridScreen heroesScreen = new HeroesGridScreen(this);
		HeroPackScreen heroPackScreen = new HeroPackScreen(this);
		ItemsStoreScreen itemsStore = new ItemsStoreScreen(this);
		InventoryScreen inventoryScreen = new InventoryScreen(this);
		SkillsTreeScreen skillsTreeScreen = new SkillsTreeScreen(this);
		_screensCache[heroesScreen.Name()] = heroesScreen;
		_screensCache[heroPackScreen.Name()] = heroPackScreen;
		_screensCache[itemsStore.Name()] = itemsStore;
		_screensCache[inventoryScreen.Name()] = inventoryScreen;
		_screensCache[skillsTreeScreen.Name()] = skillsTreeScreen;
		//	Сбор разрешённых экранов в скользящей панели
		_avialableScreens.Add(skillsTreeScreen.Name());
		_avialableScreens.Add(inventoryScreen.Name());
		_avialableScreens.Add(itemsStore.Name());

		//	Очищение ресурсов, потенциально неиспользуемых.
		Resources.UnloadUnusedAssets();

		//	Кэшируем лучший достигнутый пользователем уровень для корректного определения магазинной новинки
		itemUnlockedLevel = app.mapCtx.GetMaxUnlockedItemsLevel();
	}
	
	
	//	Запуск ассинхронной операции переключения контекста.
	public override void StartUp(object inputData) {
		
		//	Не будем запускать один и тот же контекст несколько раз подряд.
		if (_started)
			return;
		
		//	Проверяем, что нам передали правильный инит-блок для контекста
		if (!(inputData is UIContextStartUpProfile))
			return;
		
		//	Юнити-3D устанавливает для игры свои флаги по-умолчанию, поэтому их мы устанавливаем здесь
		Input.multiTouchEnabled = false;
		
		//	Возвращаем флаги ассинхронности операции переключения контекста в исходное состояние.
		_loadingFinished = false;
		_loadingProgress = 0.0f;
		
		//	Выполняем базоые действия
		base.StartUp(inputData);
		Input.multiTouchEnabled = false;

		//	Запуск операции, заключается в загрузке и расчётах ресурсов, в нашем случае достигается последовательным запуском 
		//	действий, описанных ниже. Последняя лямбдометодовая операция завершает операцию загрузки.
		UIContextStartUpProfile startUpProfile = inputData as UIContextStartUpProfile;
		_currentStartUpProfile = startUpProfile;
		
		// The store is reloaded with the profile's debug flag, so the config passed to the shared
		// background may differ from the one prices were cached from.
		LoadStore(startUpProfile.debugStore);
		
		//	для экранов, не требующих отдельного маркета
		var generalLoad = new ActionSequence();
		generalLoad.Add(new ActionLoadLevel("gui", this, ActionLoadLevel.WaitType.WAIT_SCENE, true));
		generalLoad.Add(new ActionCall(() => { 
			_loadingProgress += 0.1f; 
		}));
		generalLoad.Add(new ActionWait1Frame());
		//	Создание плашки общих настроек, включая отображение героя 
		generalLoad.Add(new ActionCall(() => { 
			var sharedBackgroundObject = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "SharedBackground");
			_sharedBackground                                         = sharedBackgroundObject.GetComponent<SharedBackground>();
			// The prefab is parented to the UI camera, so a null _uiCamera would leave it
			// unparented. The camera is found in Initialize.
			_sharedBackground.transform.parent        = _uiCamera;
			_sharedBackground.transform.localPosition = Vector3.zero;
			
		}));
		generalLoad.Add(new ActionCall(() => { 
			_loadingProgress += 0.1f; 
		}));
		generalLoad.Add(new ActionWait1Frame());
		generalLoad.Add(new ActionCall(() => { 
			_sharedBackground.Init(this, _shopConfig);
			_sharedBackground.ScreenButtonPressed += OnTabButtonPressed;
			_sharedBackground.heroesButton.showHeroesList = false;
		}));
		generalLoad.Add(new ActionCall(() => { 
			_loadingProgress += 0.1f; 
		}));
		generalLoad.Add(new ActionWait1Frame());
		generalLoad.Add(new ActionCall(() => { 
			app.socialHandler.SendAchievements();
		}));
		generalLoad.Add(new ActionCall(() => { 
			StartProcesses();
		}));
		generalLoad.Add(new ActionWait1Frame());

		//	Проходим по кэшу экранов и для каждого запускаем инит, т.е. создание необходимых объектов и связей.
		foreach (KeyValuePair<string, UIScreen> entry in _screensCache) {
			generalLoad.Add(new ActionLoadingScreen(entry.Value, _uiCamera, this));
			generalLoad.Add(new ActionCall(() => { 
				_loadingProgress += 0.1f; 
			}));
			generalLoad.Add(new ActionWait1Frame());
		}
		
		generalLoad.Add(new ActionCall(() => {
			app.soundManager.PlayMusicByID("ShopMusic");
			// currentHero is reset before the start screen is shown, so a hero chosen for the
			// previous visit is not carried over.
			currentHero = null;
			ShowTopBar(true);
			SwitchScreenTo(startUpProfile.screenNameToStart);
		}));

		generalLoad.Add(new ActionCall(() => { 
			_loadingProgress += 0.1f; 
		}));
		// This runs after SwitchScreenTo. The hero and slot selections below apply to a screen
		// that has already started.
		generalLoad.Add(new ActionCall(() => {
			if (startUpProfile.screenNameToStart == "Packs") {
				var currentPackScreen = GetScreen("Packs") as HeroPackScreen;
				currentPackScreen.SetCurrentHero(startUpProfile.currentClassHeroId);
				
			} else {
				
				//	Установка правильного героя по окончании туториала.
					if (startUpProfile.screenNameToStart == "Inventory" && app.coreCtx.isTutorial) {
						var currentScreen = GetScreen("Inventory") as InventoryScreen;
						currentScreen.TerminatHeroesListShowing();
					}
				
				//	Выбор текущего героя для интерфейса
				if (!string.IsNullOrEmpty(startUpProfile.currentClassHeroId)) {
					List<Hero> heroes = app.coreCtx.heroes.Get();
					Hero foundHero = heroes.Find(delegate(Hero hero) {
						return hero.GetHeroRef().id == startUpProfile.currentClassHeroId;
					});
					if (foundHero != null) {
						currentHero = foundHero;
					}
				}
				//	Установка начального активного слота инвентаря
				if (startUpProfile.screenNameToStart == "Inventory")
				{
					if (startUpProfile.currentInventorySlot != ItemSlotGUI.NONE){
						var currentScreen = GetScreen("Inventory") as InventoryScreen;
						currentScreen.EnableGUISlot(startUpProfile.currentInventorySlot);
					}
					if ((currentHero != null) && (!string.IsNullOrEmpty(startUpProfile.currentClassHeroId)))
					{
						var currentScreen = GetScreen("Inventory") as InventoryScreen;
						currentScreen.TerminatHeroesListShowing();
					}
				}
			}
		}));
		generalLoad.Add(new ActionWait1Frame());
		
		//	По завершению запуска всех операций устанавливаем флаг завершения операции.
		generalLoad.Add(new ActionCall(() => { 
			_loadingFinished = true;
		}));
		generalLoad.Add(new ActionCall(() => {
			TimeToUpgradeDialog.ShowDialog(this.app, this);
			ItemUpgradeReadyDialog.ShowDialog(this.app, this);
			PlayHavenHandler.Handle_TutorialFinishedInThisSession();
			PlayHavenHandler.Handle_ReturnedFromDungeon();
			PlayHavenHandler.Handle_GameLaunch();
			if (app.coreCtx.isTutorial && startUpProfile.screenNameToStart == "Packs" &&
			    startUpProfile.currentClassHeroId == "Ranger")
			{
				PlayHavenHandler.Handle_TutorialStoreEnter();
			}
		}));
		generalLoad.Start();
	}
	
	/// <summary>
	/// A new achievements controller is added on every StartUp. TerminateProcesses on Shutdown
	/// clears the list, which keeps them from accumulating.
	/// </summary>
	private void StartProcesses() {
		processes.Add(new UIAchievementsWindowController(this));
		foreach (var process in processes.GetAll()) {
			process.Start();
		}
	}
	
	private void TerminateProcesses() {
		foreach (var process in processes.GetAll()) {
			process.Terminate();
		}
		processes.Clear();
	}

	//	Выключение контекста.
	public override object Shutdown() {
		// Only a started context shuts down. Screens are destroyed and the shared background is
		// released, so StartUp must rebuild it.
		if (!_started) return null;
		TerminateProcesses();
		base.Shutdown();
		
		Input.multiTouchEnabled = true;
		ShowTopBar(false);
		
		foreach (KeyValuePair<string, UIScreen> entry in _screensCache)
		{
			entry.Value.Destroy();
		}
		
		_currentHero       = null;
		_currentScreen     = null;
		_sharedBackground.Shutdown();
		_sharedBackground  = null;
		
		//	для очищения всех ресурсов
		Resources.UnloadUnusedAssets();
		
		return null;
	}
	
	public void UpdateTopBar() {
		if (null != _topBar) {
			_topBar.GetComponent<TopBar>().UpdateContent(this.app.coreCtx);
		}
	}
	
	private void OnTabButtonPressed(string tabName) {
		SwitchScreenTo(tabName);
	}
	
	public UIScreen GetScreen(string screenName){
		if (_screensCache.ContainsKey(screenName))
			return _screensCache[screenName];
		else
			return null;
	}
	
	public void SwitchScreenTo(string screenName) {
		if (_screensCache.ContainsKey(screenName)) {
			SwitchScreenTo(_screensCache[screenName]);
		}
	}

	public IList<string> GetToScreenButtonsNames(){
		return _avialableScreens.AsReadOnly();
	}

	public void SwitchScreenTo(string screenName, Hero hero) {
		if (_screensCache.ContainsKey(screenName)) {
			SwitchScreenTo(_screensCache[screenName], hero);
		}
	}
	
	private void SwitchScreenTo(UIScreen screen, Hero hero) {
		currentHero = hero;
		SwitchScreenTo(screen);
		_sharedBackground.heroesButton.selectedHero = hero;
	}
	
	/// <summary>
	/// Null is ignored, and switching to the screen already shown does nothing. Otherwise the old
	/// screen is shut down before the new one starts.
	/// </summary>
	private void SwitchScreenTo(UIScreen screen) {
		if (screen == null) 
			return;
			
		if (_currentScreen != null) {
			if (screen.Name() == _currentScreen.Name()) 
				return;
			
			_currentScreen.Shutdown();
		}
		_currentScreen = screen;
		_currentScreen.StartUp();
		var specialSprite = _currentScreen.specialSprite();
		// The shared background hides its button only on the Heroes screen.
		if (screen.Name() == "Heroes") {
			_sharedBackground.HideButton();	
		}
		else {
			_sharedBackground.ShowButton();
		}
	}
	
	public void ShowTopBar(bool show) {
		// Showing when the bar already exists, or hiding when it is absent, does nothing. This
		// keeps a single instance.
		if ((show && _topBar != null) || (!show && _topBar == null)) return;

		if (show) {
			_topBar = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "TopBar");
			_topBar.GetComponent<TopBar>().Init(app);
			_topBar.transform.parent        = _uiCamera;
			_topBar.transform.localPosition = Vector3.zero;
		}
		else {
			GameObject.Destroy(_topBar);
			_topBar = null;
		}
	}
	
	public GameObject topBar {
		get {
			return _topBar;
		}
	}
	
	public void ShowOnMapButtonsBar(bool show) {
		if ((show && _onMapButtonsBar != null) || (!show && _onMapButtonsBar == null))
			return;
		
		if (show) {
			_onMapButtonsBar = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "OnMapButtonsBar");
			_onMapButtonsBar.GetComponent<OnMapButtonsBar>().Init(this);
			_onMapButtonsBar.transform.parent        = _uiCamera;
			_onMapButtonsBar.transform.localPosition = Vector3.zero;
		} 
		else {
			GameObject.Destroy(_onMapButtonsBar);
			_onMapButtonsBar = null;
		}
	}
	
	public void ShowOnMapStarsCounter(bool show) {
		if ((show && _onMapStarsCounter != null) || (!show && _onMapStarsCounter == null))
			return;
		
		if (show) {
			_onMapStarsCounter = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "OnMapStarsCounter");
			_onMapStarsCounter.GetComponent<OnMapStarsCounter>().Initialize(app);
			_onMapStarsCounter.transform.parent        = _uiCamera;
			_onMapStarsCounter.transform.localPosition = Vector3.zero;
		} 
		else {
			GameObject.Destroy(_onMapStarsCounter);
			_onMapStarsCounter = null;
		}
		
	}

	public void TEMP_UnloadOnMapAtlasTexture() {
	    var atlasTexture = Resources.LoadAssetAtPath("Assets/SpriteAtlases/UIOnMap.png", typeof(Texture2D));
    	Resources.UnloadAsset(atlasTexture);
	}
	
	//Вызывается при нажатии кнопки назад
	public void BackButtonPressed() {
		// && binds tighter than ||. Exit to the map happens with a fast-exit profile or when no
		// screen is shown.
		if (_currentStartUpProfile != null && _currentStartUpProfile.fastExit || _currentScreen == null) {
			//BackButtonPressed в UIContext означает возврат на карту
			app.SwitchToMapFromUI();
		}
		else {
			_currentScreen.OnBackButtonPressed();
		}
	}
	
	/// <summary>
	/// Load step for one screen: Init under the camera, then Shutdown so it starts hidden, then
	/// subscribe to hero selection. It finishes synchronously.
	/// </summary>
	class ActionLoadingScreen : GameAction {
		          UIScreen _screenToLoad;
		          Transform _parent;
		          UIContext _context;
		public ActionLoadingScreen(UIScreen screen, Transform screenParent, UIContext context) {
			_screenToLoad = screen;
			_parent = screenParent;
			_context = context;
		}
		
		public override void Start() {
			base.Start();
			_screenToLoad.Init(_parent);
			_screenToLoad.Shutdown();
			_context.sharedBackground.heroesButton.HeroSelected += _screenToLoad.CurrentHeroChanged;
			Finish();
		}
	}
}
