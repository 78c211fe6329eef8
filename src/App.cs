/*
 * App is the Unity component that boots the game, holds the static instance other code reaches
 * through Instance() and Conf(), and owns the core, map, dungeon and UI contexts. Start runs Init,
 * which builds reference data, loads the configuration, creates and initializes the contexts and
 * services, and loads or resets the save. One frame later it starts the current tutorial stage or
 * the player's saved first context. Each Switch method rotates the loading screen, then, inside a
 * loading-splash action, shuts down the outgoing context, unloads assets and starts the incoming
 * one. Update routes the back key, runs purchase checks and flushes pending save flags each frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Zenmetor.DynamicContentPipeline;
using Zenmetor.Localization;
using UnityEngine;
using AssetMapper = Zenmetor.AssetMapping.AssetMapper;
using JsonMapper = LitJson.JsonMapper;
using ZenmetorDebug = Zenmetor.Debugging.Debug;
using System.Text;
using Debug = UnityEngine.Debug;

public class App : MonoBehaviour
{
  /// <summary>
  /// Serializable settings tree grouped into sections; these initializers are only what conf holds
  /// until Init replaces it with Factory.LoadAppConfiguration.
  /// </summary>
  [Serializable]
  public class Configuration
  {
    [Serializable]
    public class Player
    {
      public List<string> rateMeMissionIds = new List<string>();
      public string serverTimeActivationMission = string.Empty;
      public bool useLocalTime;
      public List<int> localNotificationsIntervalsMin= new List<int>();
      public int levelUpHeroStatesEachLevel = 5;
      public int hardRewardLevelUpHeroStates = 1;
      public int loseAmountInRowToShowTimeToUpgradeDialog = 5;
      public int winAmountInRowToShowItemUpgradeReadyDialog = 3;
    }

    [Serializable]
    public class Loot
    {
      public int minAmountSoftHeaps= 2;
      public int maxAmountSoftHeaps = 3;
      public float delayBetweenLootSec= 0.3f;
      public float delayForCollectionSec = 5f;
      public float blinkingDuration = 1f;
      public float blinkingFrequencyOnStart = 1f;
      public float blinkingFrequencyOnEnd = 5f;
      public Color blinkingColor = Color.white;
      public float missionSoftRewardPart = 0.5f;
      public float transitionSoftRewardPart = 0.1f;
      public float transitionCurrenciesRewardPart = 0.33f;
    }

    [Serializable]
    public class Combat
    {
      /// <summary>
      /// A property paired with the base value it starts from; a list of these sits beside
      /// limitedPropertyCurve in Combat.
      /// </summary>
      [Serializable]
      public class LimitedProperty
      {
        public ActorProperty name = ActorProperty.UNDEFINED;
        public float baseValue;
      }

      public bool instantIntro;
      public bool tweakCameraFOV = true;
      public bool showActorModDebugInfo = true;

      public float minTauntAggro = 10000000;
      public float minAbilityAttackAggro = 15000000;
      public List<Vector2> limitedPropertyCurve = new List<Vector2>();
      public List<LimitedProperty> limitedProperties = new List<LimitedProperty>();

      public float healSeftHpPart = 0.5f;
      public float minDamagePart = 0.1f;

      public float minRadiusForChangingPosition = 2f;
      public float maxRadiusForChangingPosition = 5f;
      public float changingPositionSpeedModification = 100;

      public float minRadiusForFear = 1f;
      public float maxRadiusForFear = 3f;
      public float fearSpeedModification = 20;

      public float notMissDistancePercent = 10;
      public float defaultMissChancePercent = 5;
      public float missChanceDivisor = 100000;

      public float targetSelectionRadiusMultiplier = 1;

      public float godModePartHp = 0.25f;

      public float delayBeforeWinDialog= 3;

      public float healerToAttackerDecreasePercent= 30f;

      public float deathMovingUndergroundSpeed = 1f;
    }

    [Serializable]
    public class Resurrect
    {
      public float bombTimeSec= 3f;
      public float bombKnockBackRadius= 5f;
      public float bombKnockBackDistance = 5f;
      public float bombKnockBackSpeed = 10f;
      public float bombBaseDamage = 300f;
      public float resurrectTimeAfterBombSec= 1f;
      public float resurrectBlinkingDurationSec = 0.5f;
    }

    [Serializable]
    public class GlobalEffects
    {
      public string tauntEffectName= string.Empty;
      public string stunEffectName= string.Empty;
      public string fearEffectName= string.Empty;
      public string turnToEvilEffectName= string.Empty;
      public string selectionEffectName= string.Empty;
      public string selectionCombatEffectName = string.Empty;
      public string selectionCombatLineEffectName = string.Empty;
      public string resurrectEffectName= string.Empty;
      public string resurrectOneEffectName= string.Empty;
      public string teleportEffectName= string.Empty;
      public string mineGrabEffectName = string.Empty;
    }

    [Serializable]
    public class ShopConfig
    {
      public float softSellPriceMultiplyer= 0.33f;
      public float hardToSoftMultiplyer= 100;
      public List<Color> rarityColours = new List<Color>();
      public List<Color> rarityItemsColours = new List<Color>();
      public List<Color> rarityTextColors = new List<Color>();
    }

    [Serializable]
    public class Heroes
    {
      public int firstAbilityUnclockLevel= 1;
      public int secondAbilityUnclockLevel = 7;
      public int thirdAbilityUnclockLevel = 12;
      public int amountPointsForLevelUp = 2;
      public int addPointsEveryNLevels = 2;
      public int addPointsOnFirstLevel = 3;
      public float skillResetPricePerLevel = 0.5f;
      public int levelUpSkillPointPrice = 5;
    }

    [Serializable]
    public class FeatureVersions
    {
      public List<Features.FeatureVersionConf> versions = new List<Features.FeatureVersionConf>();
    }

    /// <summary>
    /// The tutorial and slow-motion sections use their own configuration types;
    /// slowMotion.Init(this) is called in Init right after loading.
    /// </summary>
    public Tutorial.Configuration tutorial = new Tutorial.Configuration();
    public SlowMotion slowMotion = new SlowMotion();
    public bool featuredItemEnabled = true;

    public Player player = new Player();
    public Loot loot = new Loot();
    public Combat combat = new Combat();
    public Resurrect resurrect = new Resurrect();
    public GlobalEffects globalEffects = new GlobalEffects();
    public ShopConfig shopConfig = new ShopConfig();
    public Heroes heroes = new Heroes();
    public FeatureVersions features = new FeatureVersions();

    /// <summary>
    /// Builds a new list on each call holding nine section types, in the order written; the caller
    /// decides what to do with them.
    /// </summary>
    public static List<Type> GetTypesList()
    {
      return new List<Type>
      {
        typeof (GlobalEffects),
        typeof (Resurrect),
        typeof (Combat),
        typeof (Loot),
        typeof (Heroes),
        typeof (FeatureVersions),
        typeof(Player),
        typeof(Tutorial.Configuration),
        typeof(SlowMotion)
      };
    }
  }

  /// <summary>
  /// Project-relative asset folders exposed as public statics; configsPath is the folder Init hands
  /// to Reference.BuildFromPath.
  /// </summary>
  public static string configsPath = "Assets/Configs/TextAssets/";
  public static string configsEncountersPath = "Assets/Configs/Encounters/";
  public static string dungeonCharactersPath = "Assets/Prefabs/Entities/Dungeons/Characters/";
  public static string dungeonItemsPath = "Assets/Prefabs/Entities/Dungeons/Items/";
  public static string dungeonHeroesItemsPath = "Assets/Prefabs/Entities/Dungeons/Items/heroes/";
  public static string dungeonMonstersItemsPath = "Assets/Prefabs/Entities/Dungeons/Items/monsters/";
  public static string dungeonCommonItemsPath = "Assets/Prefabs/Entities/Dungeons/Items/common/";
  public static string dungeonPath = "Assets/Prefabs/Entities/Dungeons/";
  public static string uiPath = "Assets/Prefabs/UI/";
  public static string uiTexturesPath = "Assets/Textures/UI/";
  public static string materialsPath = "Assets/Materials/";
  public static string texturesDungeonMonstersPath = "Assets/Textures/Entities/Dungeons/Characters/monsters/";
  public static string sfxPath = "Assets/SFX/";
  public static string saveFileName = "epicHeroesSave";
  /// <summary>
  /// Replaced wholesale in Init, so references to the old conf object taken before Init do not see
  /// loaded values.
  /// </summary>
  public Configuration conf = new Configuration() ;
  /// <summary>
  /// UI state flags set by other screens and read by UpdateInput to decide what the back key does;
  /// only popUpShown and IAPPopUpShown are cleared here.
  /// </summary>
  public bool atMap;
  public bool popUpShown;
  public bool IAPPopUpShown;
  public bool inCombat;
  public bool levelUpShown;
  public bool isHeroListShown;
  public bool stayOrLeaveDialogShown;
  /// <summary>
  /// Guards the one-time owned-items query in Update; nothing in App sets it back to false.
  /// </summary>
  public bool isIAPRequested;
  public bool difficultySelectionShown;
  public bool startBattleShown;
  public bool noExperienceShown;
  public bool IAPPurchaseFailedShown;

  /// <summary>
  /// Starts true, so Update skips input, purchase checks and the save-error dialog, and
  /// Handle_Interrupt skips the pause menu, until something sets loadingNow to false.
  /// </summary>
  private bool _loadingNow = true;

  private CoreContext _coreContext;
  private MapContext _mapContext;
  private DungeonContext _dungeonContext;
  private UIContext _uiContext;
  private SaveManager.SaveResult _saveResult;
  /// <summary>
  /// Assigned only in Init and set to null in OnDestroy and Restart; every static accessor goes
  /// through it.
  /// </summary>
  private static App _instance;

  private SaveManager _saveMgr;
  private UIManager _uiManager;
  private Camera _uiCamera;
  private SoundManager _soundManager;
  private InputAdapter _inputAdapter;
  private SoundLibrary _soundLibrary;
  private UnityApplication _unityApplication;
  private QualitySetter _quality;
  private GlobalTimers _globalTimers;
  private DialogsQueue _dialogsQueue;
  private SocialHandler _socialHandler;
  private GameNotifications _gameNotifications;
  private VGPProcessor _vgpProcessor;

  /// <summary>
  /// Shortcut for the running App's conf; with no instance, Instance() is null and the field access
  /// throws NullReferenceException.
  /// </summary>
  public static Configuration Conf()
  {
    return Instance().conf;
  }

  public bool loadingNow { get { return _loadingNow; } set { _loadingNow = value; } }
  public static bool shadowsEnabled { get { return Instance().quality.ShadowsEnabled; } }

 
  /// <summary>
  /// Pending save types held by the save manager; setting any flag makes the next Update call
  /// saveMgr.Save().
  /// </summary>
  public FlagsWrapper<SaveManager.SaveType> saveFlags
  {
    get { return saveMgr.saveTypes; }
    set { saveMgr.saveTypes = value; }
  }

  /// <summary>
  /// Byte buffer kept on the save manager; App only forwards reads and writes.
  /// </summary>
  public byte[] fowData
  {
    get { return saveMgr.fowData; }
    set { saveMgr.fowData = value; }
  }

  /// <summary>
  /// Marks every save type and saves at once, keeping the result so Update can show the
  /// insufficient-space dialog when it is IOEXEPTION.
  /// </summary>
  public void Save()
  {
    saveMgr.saveTypes.Set(SaveManager.SaveType.All);
    _saveResult = saveMgr.Save();
  }

  /// <summary>
  /// Subscribed to unityApplication.OnAppPause in Init. On pause it saves everything, resets local
  /// notifications and flushes timers; on resume it may open the pause menu and then logs in
  /// through LoginToGC.
  /// </summary>
  public void Handle_Interrupt(bool pause)
  {
    if (pause)
    {
      Save();
      gameNotifications.ResetLocalNotificationsImmediately();
      globalTimers.FlushTimersToLog();
    }
    else
    {
      // The pause menu opens only for a running dungeon outside the tutorial, after loading, and
      // only when no dialog is already queued, so resuming never stacks it over another dialog.
      if (dungeonCtx.started && !coreCtx.isTutorial && !loadingNow)
      {

        if (GetComponent<DialogsQueue>().GetActiveDialogsNumber() == 0)
        {
          PauseMenuDialog.ShowDialog(dungeonCtx);
        }
      }
      LoginToGC();
    }
  }

  /// <summary>
  /// Order matters: contexts exist before the save manager that takes them, the save loads before
  /// soundManager.Init reads the player's music and sound flags, and the UI context is initialized
  /// last.
  /// </summary>
  public void Init()
  {
    Application.targetFrameRate = 1000;

    // Reference data is built once per process; Restart calls Reference.Reset so the next Init
    // after a restart rebuilds it.
    if (!Reference.built)
    {
      Reference.BuildFromPath( configsPath, "reference");
    }

    // Resets the time scale in case slow motion or a previous run left it changed.
    Time.timeScale = 1f;
    conf = Factory.LoadAppConfiguration();
    
    conf.slowMotion.Init(this);

    // All four contexts are constructed before any is initialized, and the mission manager is
    // initialized with the map context only after mapCtx.Initialize.
    _coreContext = new CoreContext(this);
    _mapContext = new MapContext(this);
    _dungeonContext = new DungeonContext(this);
    _uiContext = new UIContext(this);

    coreCtx.Initialize();
    mapCtx.Initialize();
    dungeonCtx.Initialize();
    coreCtx.missionManager.Init(mapCtx);

    // The static instance is set only here, so any code run earlier in Init that calls Instance()
    // on first launch gets null.
    SetInstance(ref _instance, this);
    SetInstance(ref _quality, new QualitySetter());

    quality.Init();
    SetInstance(ref _uiManager, UnityApplication.GetGlobalComponent<UIManager>());
    // Needs a scene object named UICamera; GameObject.Find returns null otherwise and GetComponent
    // then throws.
    SetInstance(ref _uiCamera, GameObject.Find("UICamera").GetComponent<Camera>());
    SetInstance(ref _soundManager, GetComponent<SoundManager>());
    SetInstance(ref _inputAdapter, GetComponent<InputAdapter>());
    SetInstance(ref _globalTimers, GetComponent<GlobalTimers>());

    globalTimers.Init();

    // Reuses an existing UnityApplication anywhere in the scene, or adds one to this GameObject if
    // none is found.
    var app = FindObjectOfType(typeof (UnityApplication)) as UnityApplication;
    if (null == app)
      app = gameObject.AddComponent<UnityApplication>();

    SetInstance(ref _unityApplication, app);
    SetInstance(ref _dialogsQueue, GetComponent<DialogsQueue>());

    dialogsQueue.Initialize(this);

    SetInstance(ref _saveMgr, new SaveManager(_coreContext, _mapContext));

    // A failed load falls back to a fresh save state rather than stopping startup.
    if (!saveMgr.Load())
      saveMgr.Reset();

    SetInstance(ref _socialHandler, new SocialHandler(_coreContext));
    SetInstance(ref _gameNotifications, new GameNotifications(this));

    // Subscribed after the save manager exists because the pause handler saves.
    unityApplication.OnAppPause += Handle_Interrupt;

    soundManager.Init(this, _coreContext.player.isMusicEnabled, _coreContext.player.isSoundEnabled);
    SetInstance(ref _vgpProcessor, gameObject.AddComponent<VGPProcessor>());
    vgpProcessor.Initialize(this);

    PlayHavenHandler.Start(_coreContext);

    // Runs for the life of this component, checking dynamic content every 30 seconds.
    StartCoroutine(CheckForTheGameUpdates());

    // Disable On Screen Log if it exist

    OnScreenLog log = GetComponent<OnScreenLog>();
    Destroy(log);

    FpsCounter fps = GetComponent<FpsCounter>();
    Destroy(fps);

    // UI context initialization runs after the helper components above are removed.
    uiCtx.Initialize();
  }

  /// <summary>
  /// Logs in through socialHandler outside the tutorial; during the tutorial nothing happens.
  /// </summary>
  private void LoginToGC()
  {
    if (!coreCtx.isTutorial)
    {
      socialHandler.Login();
    }
  }

  /// <summary>
  /// Endless loop; it stops only when Unity stops the coroutine, for example when this component is
  /// destroyed.
  /// </summary>
  IEnumerator CheckForTheGameUpdates()
  {
    while (true)
    {
      DynamicContent.CheckForUpdates();
      yield return new WaitForSeconds(30);
    }
  }

  private void Awake()
  {
  }

  /// <summary>
  /// Init runs synchronously, then ActionWait1Frame defers StartFirstContext by one frame.
  /// </summary>
  private void Start()
  {
    Init();

    ActionWait1Frame action = new ActionWait1Frame();
    action.OnFinish += delegate
    {
      this.StartFirstContext();
    };
    action.Start();
  }

  /// <summary>
  /// Shuts down the current stage's context, then advances the stage by one. When the new stage is
  /// at or past COUNT the tutorial is removed, the game saves and the player's default context
  /// starts; otherwise the next stage starts. If shutdown returns false, the stage does not change.
  /// </summary>
  public void NextTutorialStage()
  {
    if (ShutdownTutorialStage())
    {
      coreCtx.tutorial.stage = (Tutorial.Stage) ((int) coreCtx.tutorial.stage + 1);

      if ( Tutorial.Stage.COUNT <= coreCtx.tutorial.stage )
      {
        coreCtx.RemoveTutorial();
        Save();
        
        StartDefaultFirstContext();
      }
      else
      {
        StartUpTutorialStage();
      }
    }
  }

  /// <summary>
  /// Picks which context to close from the stage being left: dungeon for stages 1 and 4, UI for
  /// stages 2 and 5, map for stage 3. Any other stage returns true so the stage still advances.
  /// </summary>
  private bool ShutdownTutorialStage()
  {
    switch (coreCtx.tutorial.stage)
    {
      case Tutorial.Stage.STAGE_1_DUNGEON:
        // output is declared in this case and reused by the STAGE_4_DUNGEON case, since all switch
        // sections share one scope.
        DungeonOutput output;
        return ShutdownDungeonCtx(out output);

      case Tutorial.Stage.STAGE_2_UI:
        return ShutdownUICtx();

      case Tutorial.Stage.STAGE_3_MAP:
        // Clears the button lock before the map context closes.
        ButtonProcessor.ResetLock();
        return ShutdownMapCtx();

      case Tutorial.Stage.STAGE_4_DUNGEON:    
        GameAnalytics.LogFlurry_TUTORIAL_ACTION(Tutorial.TutorialEvent._12_INVENTORY_TAP);
        return ShutdownDungeonCtx( out output );

      case Tutorial.Stage.STAGE_5_UI:
        return ShutdownUICtx();

      default:
        return true;
    }
  }

  /// <summary>
  /// Validates the stage, then starts that stage's context and returns true. For an unknown stage
  /// it removes the tutorial and returns false, which makes StartFirstContext fall back to the
  /// default context; NextTutorialStage ignores the result.
  /// </summary>
  private bool StartUpTutorialStage()
  {
    coreCtx.tutorial.ValidateStage(coreCtx);
    Tutorial.Configuration cfg = coreCtx.tutorial.GetCfg();

    switch ( coreCtx.tutorial.stage )
    {
      case Tutorial.Stage.STAGE_1_DUNGEON:
        // The loading screen takes its tags and key from the tutorial's first battle, the same
        // battle the dungeon then starts with.
        LoadingSplashRotator.RotateLoadingScreen(LoadingTipRef.Context.DUNGEON, Reference.Get<BattleRef>(cfg.firstBattleId).loadingTags, Reference.Get<BattleRef>(cfg.firstBattleId).loadingKey);

        dungeonCtx.StartUp( new DungeonInput() { battle = new BattleInfo( cfg.firstBattleId ) } );
        return true;

      case Tutorial.Stage.STAGE_2_UI:
        LoadingSplashRotator.RotateLoadingScreen(LoadingTipRef.Context.UI, null, "tutorial");

        // Opens the UI on the Packs screen with Ranger chosen; SetFirstContextToUI does nothing
        // during the tutorial, so this is not stored as the next start screen.
        UIContextStartUpProfile heroesTabProfile = new UIContextStartUpProfile();
        heroesTabProfile.screenNameToStart = "Packs";
        heroesTabProfile.currentClassHeroId = "Ranger";
        StarUpUIContext(heroesTabProfile);
        return true;

      case Tutorial.Stage.STAGE_3_MAP:
        StartUpMapContext( null );
        return true;

      case Tutorial.Stage.STAGE_4_DUNGEON:
        LoadingSplashRotator.RotateLoadingScreen(LoadingTipRef.Context.DUNGEON, Reference.Get<BattleRef>(cfg.secondBattleId).loadingTags, Reference.Get<BattleRef>(cfg.secondBattleId).loadingKey);
        
        dungeonCtx.StartUp( new DungeonInput() { battle = new BattleInfo( cfg.secondBattleId ) } );
        return true;

      case Tutorial.Stage.STAGE_5_UI:
        LoadingSplashRotator.RotateLoadingScreen(LoadingTipRef.Context.UI, null, "tutorial");

        // The core is changed through the tutorial before the UI context starts, so the UI sees
        // the changed core.
        coreCtx.tutorial.ChangeCore(_coreContext);

        UIContextStartUpProfile inventoryTabProfile = new UIContextStartUpProfile();
        inventoryTabProfile.screenNameToStart = "Inventory";
        inventoryTabProfile.currentClassHeroId = "Ranger";
        StarUpUIContext(inventoryTabProfile);
        return true;

      default:
        coreCtx.RemoveTutorial();
        return false;
    }
  }

  /// <summary>
  /// Starts the map or UI context saved in the player's data; any other firstContext value starts
  /// nothing.
  /// </summary>
  private void StartDefaultFirstContext()
  {
    switch (coreCtx.player.firstContext)
    {
      case PlayerData.FirstContext.MAP:
        StartUpMapContext(null);
        break;

      case PlayerData.FirstContext.UI:
        StarUpUIContext(coreCtx.player.firstUIContextScreen);
        break;
    }
  }

  /// <summary>
  /// Purchase dialogs are initialized with the UI shop config before any context starts.
  /// </summary>
  private void StartFirstContext()
  {
    IAPDIalog.Initialize( this, uiCtx.shopConfig );


    // Short-circuit: outside the tutorial the tutorial start is never tried, and inside it a false
    // result from StartUpTutorialStage also falls through to the default context.
    if (!coreCtx.isTutorial || !StartUpTutorialStage())
    {
      StartDefaultFirstContext();
    }
  }

  /// <summary>
  /// The Escape key, which also reports the Android back button in Unity, is checked in priority
  /// order: clear a popup flag, clear the purchase popup flag, open the pause menu in combat, show
  /// the exit prompt on the map, or send back to the UI context. In the tutorial it always shows
  /// the exit prompt.
  /// </summary>
  private void UpdateInput()
  {
    if (Input.GetKeyUp(KeyCode.Escape))
    {
      if (!coreCtx.isTutorial)
      {
        if (popUpShown)
        {
          popUpShown = false;
        }
        else if (IAPPopUpShown)
        {
          IAPPopUpShown = false;
        }
        else if (inCombat)
        {
          PauseMenuDialog.ShowDialog( dungeonCtx );
        }
        else
        {
          if (atMap)
          {
            AJavaTools.UI.ShowExitPrompt( string.Empty, string.Empty );
          }
          else
          {
            // The UI back action is held back while the level-up or hero list view is shown.
            if (!levelUpShown && !isHeroListShown)
            {
              _uiContext.BackButtonPressed();
            }
          }
        }
      }
      else
      {
        AJavaTools.UI.ShowExitPrompt( string.Empty, string.Empty );
      }
    }
  }

  /// <summary>
  /// Input, purchase checks and one-off dialogs wait for loading to finish, but notification
  /// updates and pending saves run every frame regardless.
  /// </summary>
  private void Update()
  {
    if ( !loadingNow )
    {
      UpdateInput();

      if( !isIAPRequested )
      {
        // Queries owned purchase items once, the first frame after loading ends.
        Zenmetor.Plugins.AInAppPurchase.AInAppPurchase.QueryOwnedItems();
    
        isIAPRequested = true;
      }

      // Retries product retrieval every frame while purchases remain undelivered.
      if ( IAPDIalog.HasUndeliveredIAPs() )
      {
        IAPDIalog.TryRetriveProducts();
      }

      TapjoyHandler.Handle_GameUpdate( this );
      
    
      // Shows the deprecated-skills notice once; in the tutorial the dialog is skipped but the
      // flag is still cleared so it never appears later.
      if ( coreCtx.heroAbilitiesVersionDeprecated )
      {
        if ( !coreCtx.isTutorial )
        {
          StandardDialog.ShowOkDialog( this, Strings.GetString( "IDS_SKILLS_VERSION_DEPRECATED_TITLE" ),
                                       Strings.GetString( "IDS_SKILLS_VERSION_DEPRECATED_TEXT" ) );
        }

        coreCtx.heroAbilitiesVersionDeprecated = false;
      }
    }

    gameNotifications.Handle_Update();
    
    // Any pending save flag triggers a save on this frame, so several changes in one frame share
    // one save.
    if (saveMgr.saveTypes.Get() != 0)
      saveMgr.Save();


    // Shows the insufficient-space dialog once per failed Save() call, then resets the result to
    // UNDEF; while loading it waits.
    if ( SaveManager.SaveResult.IOEXEPTION == _saveResult && !loadingNow )
    {
      StandardDialog.ShowOkDialog( this, Zenmetor.Localization.Strings.GetString( "IDS_INSUFFICIENT_SPACE_TITLE" ),
                                         Zenmetor.Localization.Strings.GetString( "IDS_INSUFFICIENT_SPACE_TEXT" ) );

      _saveResult = SaveManager.SaveResult.UNDEF;
    }
  }
  

  /// <summary>
  /// The shutdown result is cast with 'as', so output is null if the dungeon returns anything else.
  /// When CheckForUpdates reports true the whole app restarts and false is returned, so callers
  /// skip starting the next context; otherwise assets are unloaded and true is returned.
  /// </summary>
  private bool ShutdownDungeonCtx( out DungeonOutput output )
  {
  	output = dungeonCtx.Shutdown() as DungeonOutput;
  	
    if(CheckForUpdates())
  	{
  		Restart();
  		
  		return false;
  	}
  	else
  	{
      StartGC();
  		return true;
  	}
  }

  private bool ShutdownUICtx()
  {
    uiCtx.Shutdown();
    StartGC();
    return true;
  }

  /// <summary>
  /// Clears the map and combat flags and saves before the map context shuts down, so map state is
  /// written while it still exists.
  /// </summary>
  private bool ShutdownMapCtx()
  {
    atMap = false;
    inCombat = false;

    Save();
    mapCtx.Shutdown();
    StartGC();
    return true;
  }

  /// <summary>
  /// Records the map as the context to open at next start, ignored during the tutorial; the save
  /// happens on the next Update.
  /// </summary>
  public void SetFirstContextToMap()
  {
    if (!coreCtx.isTutorial)
    {
      coreCtx.player.firstContext = PlayerData.FirstContext.MAP;
      coreCtx.player.firstUIContextScreen = string.Empty;

      saveFlags.Set(SaveManager.SaveType.All);
    }
  }

  public void SetFirstContextToUI(string uiScreenName)
  {
    if (!coreCtx.isTutorial)
    {
      // Packs is stored as Heroes, so a player who left from Packs restarts on Heroes.
      if (uiScreenName == "Packs")
      {
        uiScreenName = "Heroes";
      }

      coreCtx.player.firstContext = PlayerData.FirstContext.UI;
      coreCtx.player.firstUIContextScreen = uiScreenName;

      saveFlags.Set(SaveManager.SaveType.All);
    }
  }

  /// <summary>
  /// Sets the flags UpdateInput uses for the back key, stores the map as first context and starts
  /// it with result, which is a DungeonOutput after a dungeon or null otherwise.
  /// </summary>
  private void StartUpMapContext(object result)
  {
    atMap = true;
    inCombat = false;

    SetFirstContextToMap();
    mapCtx.StartUp( result );
  }

  /// <summary>
  /// Wraps a bare screen name in a profile with debugStore set to false.
  /// </summary>
  private void StarUpUIContext( string uiScreenName ) 
  {
    UIContextStartUpProfile useProfile = new UIContextStartUpProfile();
    useProfile.screenNameToStart = uiScreenName;
    useProfile.debugStore = false;
    StarUpUIContext( useProfile );
  }

  /// <summary>
  /// Every UI start path passes through here, so the started screen is always recorded as the first
  /// context, outside the tutorial.
  /// </summary>
  private void StarUpUIContext( UIContextStartUpProfile uiStartProfile )
  {
    SetFirstContextToUI( uiStartProfile.screenNameToStart );
    uiCtx.StartUp( uiStartProfile );
  }

  /// <summary>
  /// Parameterless overload that opens the Heroes screen.
  /// </summary>
  private void StarUpUIContext()
  {
    StarUpUIContext("Heroes");
  }

  /// <summary>
  /// The loading screen uses the last chosen encounter's battle. Inside the splash action the map
  /// shutdown returns the object passed as dungeon input, the UI context is also shut down, and
  /// StartGC loads the empty scene before the dungeon starts.
  /// </summary>
  public void SwitchToDungeonFromMap()
  {
    LoadingSplashRotator.RotateLoadingScreen(LoadingTipRef.Context.DUNGEON, mapCtx.GetLastChosenEncounterInfo().battle.battleRef.loadingTags, mapCtx.GetLastChosenEncounterInfo().battle.battleRef.loadingKey);
    PlayHavenHandler.Handle_ContextShutdown();

    new ActionLoadingSplashTurnOn(delegate
    {
      object input = mapCtx.Shutdown();
      uiCtx.Shutdown();
      
      StartGC();
      
      dungeonCtx.StartUp(input);
    }).Start();
  }

  /// <summary>
  /// The map is stored as first context before the switch begins; if the dungeon shutdown restarts
  /// the app, the map is not started.
  /// </summary>
  public void SwitchToMapScreenFromDungeon()
  {
    PlayHavenHandler.Handle_ContextShutdown();
    PlayHavenHandler.SetReturnFromDungeon();

    SetFirstContextToMap();

    LoadingSplashRotator.RotateLoadingScreen(LoadingTipRef.Context.MAP, null, null);

    new ActionLoadingSplashTurnOn(delegate
                                  {
                                    DungeonOutput output;
                                    if ( ShutdownDungeonCtx(out output ) )
                                    {
                                      StartUpMapContext(output);
                                    }
                                  }).Start();
  }

  /// <summary>
  /// Closes the UI context behind the loading splash and opens the map with no input.
  /// </summary>
  public void SwitchToMapFromUI()
  {
    PlayHavenHandler.Handle_ContextShutdown();
    LoadingSplashRotator.RotateLoadingScreen(LoadingTipRef.Context.MAP, null, null);
    new ActionLoadingSplashTurnOn(delegate
                                    {
                                      if ( ShutdownUICtx() )
                                      {
                                        StartUpMapContext(null);
                                      }
                                    }).Start();
  }

  public void SwitchToUIScreenFromMap()
  {
    SwitchToUIScreenFromMap((UIContextStartUpProfile)null);
  }

	/// <summary>
	/// Clears the map and combat flags at once, before the splash action runs, then closes the map
	/// and opens the UI with the given profile.
	/// </summary>
	public void SwitchToUIScreenFromMap(UIContextStartUpProfile profile)
  {
    inCombat = false;
    atMap = false;

		PlayHavenHandler.Handle_ContextShutdown();

    LoadingSplashRotator.RotateLoadingScreen(LoadingTipRef.Context.UI, null, null);

    new ActionLoadingSplashTurnOn( delegate
    { 
			if ( ShutdownMapCtx() ) 
			{
				StarUpUIContext(profile);
			}
    } ).Start();
  }

  /// <summary>
  /// Same path as the profile version but starts the UI by screen name; ShutdownMapCtx clears the
  /// map and combat flags.
  /// </summary>
  public void SwitchToUIScreenFromMapByName( string uiScreenName )
  {
		PlayHavenHandler.Handle_ContextShutdown();
    LoadingSplashRotator.RotateLoadingScreen(LoadingTipRef.Context.UI, null, null);

    new ActionLoadingSplashTurnOn( delegate
    { 
      if ( ShutdownMapCtx() ) 
      {
        StarUpUIContext( uiScreenName );
      }
    } ).Start();
  }

  /// <summary>
  /// The UI screen is recorded as first context before the dungeon closes; the UI starts only if
  /// ShutdownDungeonCtx returns true.
  /// </summary>
  public void SwitchToUIScreenFromDungeon(string uiScreenName)
  {
    PlayHavenHandler.Handle_ContextShutdown();
    PlayHavenHandler.SetReturnFromDungeon();
    
    SetFirstContextToUI( uiScreenName );

    LoadingSplashRotator.RotateLoadingScreen(LoadingTipRef.Context.UI, null, null);

    new ActionLoadingSplashTurnOn(delegate
                                  {
                                    DungeonOutput output;
                                    if ( ShutdownDungeonCtx(out output ) )
                                    {
                                      StarUpUIContext( uiScreenName );
                                    }
                                  }).Start();
  }

  /// <summary>
  /// Closes the dungeon and opens the UI from a full profile; StarUpUIContext records the profile's
  /// screen name as first context.
  /// </summary>
  public void SwitchToUIScreenFromDungeon(UIContextStartUpProfile profile)
  {
    PlayHavenHandler.Handle_ContextShutdown();
    LoadingSplashRotator.RotateLoadingScreen(LoadingTipRef.Context.UI, null, null);

    new ActionLoadingSplashTurnOn(delegate
                                  {
                                    DungeonOutput output;
                                    if ( ShutdownDungeonCtx(out output ) )
                                    {
                                      StarUpUIContext( profile );
                                    }
                                  }).Start();
  }

  /// <summary>
  /// Fixed-screen shortcuts over SwitchToUIScreenFromDungeon.
  /// </summary>
  public void SwitchToStoreScreenFromDungeon()
  {
    SwitchToUIScreenFromDungeon( "Store" );
  }
	
	public void SwitchToInventoryScreenFromDungeon()
	{
		SwitchToUIScreenFromDungeon( "Inventory" );
	}
	
	public void SwitchToHeroesScreenFromDungeon()
	{
		SwitchToUIScreenFromDungeon( "Heroes" );
	}

  /// <summary>
  /// The getter reads the sound manager; the setter updates it, copies the value into player data
  /// and marks the core save.
  /// </summary>
  public bool isMusicEnabled
  {
    get { return soundManager.MusicEnabled; }
    set
    {
      soundManager.MusicEnabled = value;
      coreCtx.player.isMusicEnabled = value;
      saveFlags.Set(SaveManager.SaveType.Core);
    }
  }

  public bool isSoundsEnabled
  {
    get { return soundManager.SoundsEnabled; }
    set
    {
      soundManager.SoundsEnabled = value;
      coreCtx.player.isSoundEnabled = value;
      saveFlags.Set(SaveManager.SaveType.Core);
    }
  }

  /// <summary>
  /// Stored in PlayerPrefs as the string "true" or "false"; the getter returns false when the key
  /// is missing, since GetString then returns an empty string.
  /// </summary>
  public bool isLNEnabled
  {
    get
    {
      if( PlayerPrefs.GetString("AndroidNotifications") == "true" )
        return true;
        
      return false;
    }
    set
    {
      ANotificationManager.SetEnabled( value );
      if( value == true )
      {
      	PlayerPrefs.SetString( "AndroidNotifications", "true" );
      }
      else
      {
      	PlayerPrefs.SetString( "AndroidNotifications", "false" );
      }
      
      coreCtx.player.isLNEnabled = value;
      // Re-reads the preference just written, so notifications are turned on exactly when value is
      // true.
      if( PlayerPrefs.GetString("AndroidNotifications") == "true" )
      {
      	gameNotifications.TurnOnLocalNotifications();
      }
      else
      {
      	gameNotifications.TurnOffLocalNotifications();
      }
      saveFlags.Set(SaveManager.SaveType.Core);
    }
  }

  /// <summary>
  /// Checks map, dungeon and UI contexts in that order and returns the first started one with a
  /// camera; otherwise falls back to Camera.main, which is null when no camera is tagged
  /// MainCamera.
  /// </summary>
  public Camera currentMainCamera
  {
    get
    {
      if (null != mapCtx && mapCtx.started && null != mapCtx.mainCamera)
        return mapCtx.mainCamera;

      if (null != dungeonCtx && dungeonCtx.started && null != dungeonCtx.mainCamera)
        return dungeonCtx.mainCamera;

      if (null != uiCtx && uiCtx.started && null != uiCtx.mainCamera)
        return uiCtx.mainCamera;
      
      return Camera.main;
    }
  }

  public bool currentContextIsDone
  {
    get { return true; }
  }

  public float currentContextProgress
  {
    get { return 1f; }
  }

  public bool CheckInternetConnection()
  {
    return true;
  }

  /// <summary>
  /// Only marks missions for saving; the old mission argument is not used.
  /// </summary>
  public void Handle_MissionChanged(Mission oldMission)
  {
    saveFlags.Set(SaveManager.SaveType.Missions);
  }

  /// <summary>
  /// Debug hook that lists all missions in a selection dialog and flushes timer data to the log.
  /// </summary>
  public void DEBUG_OnTapJoyTapped()
  {
    var ms = DEBUG_MissionSelectionDialog.ShowDialog( this, coreCtx.missionManager.allMissions);
    ms.ButtonPressed += OnDEBUGMissionDialogButtonPressed;

    globalTimers.FlushTimersToLog();
  }

  /// <summary>
  /// Only works while the map is running; picks the mission's Easy encounter and switches to the
  /// dungeon as if the player chose it.
  /// </summary>
  public void OnDEBUGMissionDialogButtonPressed(string missionId)
  {
    if ( null != coreCtx && null != mapCtx && mapCtx.started )
    {
      Mission mission = coreCtx.missionManager.GetMissionById( missionId );

      mapCtx.SetChosenEncounterInfo( mission.GetEncounterInfo( MissionDifficulty.Easy, false ) );

      SwitchToDungeonFromMap();
    }
  }

  /// <summary>
  /// Null before Init sets the instance and after OnDestroy or Restart clears it.
  /// </summary>
  public static App Instance()
  {
    return GetInstance( _instance );
  }

  public static bool IsInitialized()
  {
    return null != _instance;
  }

  /// <summary>
  /// Reference comparison that lets a holder of an App tell whether it is still the current
  /// instance.
  /// </summary>
  public static bool IsValid( App app )
  {
    return app == _instance;
  }

  /// <summary>
  /// Plain assignment and read used for every service field.
  /// </summary>
  public static void SetInstance<T>( ref T field, T value_ ) where T : class
  {
    field = value_;
  }

  public static T GetInstance<T>( T field )
  {
    return field;
  }
  
  public DungeonContext dungeonCtx
  {
    get { return GetInstance( _dungeonContext ); }
  }

  public MapContext mapCtx
  {
    get { return GetInstance( _mapContext ); }
  }

  public CoreContext coreCtx
  {
    get { return GetInstance( _coreContext ); }
  }

  public UIContext uiCtx { get { return GetInstance( _uiContext ); } }

  private SaveManager saveMgr
  {
    get { return GetInstance( _saveMgr ); }
    set { }
  }

  public UIManager uiManager
  {
    get { return GetInstance( _uiManager ); }
    private set { }
  }

  public Camera uiCamera
  {
    get { return GetInstance( _uiCamera ); }
    private set { }
  }

  public SoundManager soundManager
  {
    get { return GetInstance( _soundManager ); }
    private set { }
  }

  public InputAdapter inputAdapter
  {
    get { return GetInstance( _inputAdapter ); }
    private set { }
  }

  public SoundLibrary soundLibrary
  {
    get { return GetInstance( _soundLibrary ); }
    private set { }
  }

  public UnityApplication unityApplication
  {
    get { return GetInstance( _unityApplication ); }
    private set { }
  }

  public QualitySetter quality
  {
    get { return GetInstance( _quality ); }
    private set { }
  }

  public GlobalTimers globalTimers
  {
    get { return GetInstance( _globalTimers ); }
    private set { }
  }

  public DialogsQueue dialogsQueue
  {
    get { return GetInstance( _dialogsQueue ); }
    private set { }
  }

  public SocialHandler socialHandler
  {
    get { return GetInstance( _socialHandler ); }
    private set { }
  }

  public GameNotifications gameNotifications
  {
    get { return GetInstance( _gameNotifications ); }
    private set { }
  }

  public VGPProcessor vgpProcessor
  {
    get { return GetInstance( _vgpProcessor ); }
    private set { }
  }

  /// <summary>
  /// Clears the static instance so Instance() and IsInitialized() stop reporting a destroyed App.
  /// </summary>
  private void OnDestroy()
  {
    _instance = null;
  }

  /// <summary>
  /// Loading the empty scene drops the old scene's objects at the end of the frame; unused assets
  /// are then unloaded and the coroutine forces a managed collection after a second unload
  /// completes.
  /// </summary>
  public void StartGC()
  {
    Application.LoadLevel("empty");
    Resources.UnloadUnusedAssets();
    StartCoroutine(ProcessGarbageCollection());
  }

  /// <summary>
  /// Waits for the asset unload to finish before GC.Collect and waiting for finalizers, so objects
  /// freed by the unload are collected in the same pass.
  /// </summary>
  public static IEnumerator ProcessGarbageCollection()
  {
    AsyncOperation async = Resources.UnloadUnusedAssets();
    yield return async;
    System.GC.Collect();
    System.GC.WaitForPendingFinalizers();
  }

  /// <summary>
  /// Clears the object cache after every scene load, including the empty scene StartGC loads, so no
  /// cached object from the old scene is reused.
  /// </summary>
  private void OnLevelWasLoaded(int levelIndex)
  {
    GameObjectCache.Reset();
  }

  public bool CheckForUpdates()
  {
	  return false;
  }

  /// <summary>
  /// Does nothing if no instance exists. Otherwise it shuts down map, dungeon, UI, notifications
  /// and core in that order, finishes the purchase, ad and social helpers, destroys every Resident
  /// object at once, resets reference data, clears the instance and reloads the Boot scene.
  /// </summary>
  public static void Restart()
  {
    if (null != _instance)
    {
      _instance.mapCtx.Shutdown();
      _instance.dungeonCtx.Shutdown();
      _instance.uiCtx.Shutdown();
      _instance.gameNotifications.Shutdown();
      _instance.coreCtx.Shutdown();

      IAPDIalog.Shutdown();
      PlayHavenHandler.Finish();
      _instance.socialHandler.Finish();

      Resident[] residents = FindObjectsOfType(typeof(Resident)) as Resident[];

      foreach (var t in residents)
      {
        DestroyImmediate(t.gameObject);  
      }

      Reference.Reset();
      _instance = null;
      Application.LoadLevel("Boot");
    }
  }

  /// <summary>
  /// Returns true whenever the check cannot be made: no instance, no core or mission manager, or no
  /// mission with the configured id; otherwise returns whether that mission is completed.
  /// </summary>
  public static bool UserHasCompletedInitialPart()
  {
    if (!IsInitialized())
      return true;

    if (null == Instance().coreCtx || null == Instance().coreCtx.missionManager)
      return true;

    var pupm = Instance().coreCtx.missionManager.GetMissionById(Instance().conf.player.serverTimeActivationMission);

    if (null == pupm)
      return true;

    return pupm.isCompleted;
  }

  /// <summary>
  /// Local time is used before an App exists or when the player config asks for it.
  /// </summary>
  public static bool UseLocalTime()
  {
    return !IsInitialized() || Conf().player.useLocalTime;
  }

  /// <summary>
  /// Device UTC time when local time is used, otherwise the ServerTime value.
  /// </summary>
  public static DateTime GetTrustedCurrentTime()
  {
    return UseLocalTime() ? DateTime.UtcNow : ServerTime.GetCurrentUTCTime();
  }

  /// <summary>
  /// Server time counts as unavailable when it reports DateTime.MinValue; with local time this is
  /// always true, since UtcNow is never MinValue.
  /// </summary>
  public static bool IsServerTimeAvailable()
  {
    return GetTrustedCurrentTime() != DateTime.MinValue;
  }

  public static void LoadLocaleMapping( string locale )
  {
    const string ASSET_BUNDLE_PATH  = "Assets/Localization/Replacement/{0}.asset";
    const string DEFAULT_LOCALE = "en";

    // always load english locale and tag it as fallback
    string englishBundlePath  = string.Format( ASSET_BUNDLE_PATH, DEFAULT_LOCALE );
    var englishGroup = AssetBundlesUtils.Load( englishBundlePath ) as AssetGroup;

    // The mapper is reset and English tagged first, so English is always present as the fallback
    // group before the chosen locale is added.
    AssetMapper.Instance.Reset();
    AssetMapper.Instance.TagGroup( englishGroup );

    // check if locale is available and use it if so, else fallback english
    string localeName = locale;
    string localeBundlePath = string.Format( ASSET_BUNDLE_PATH, localeName );

    var group = AssetBundlesUtils.Load( localeBundlePath ) as AssetGroup;

    // A missing locale bundle switches both path and name to English; for example, with no bundle
    // for "de" the English bundle is added and Strings.Locale becomes "en".
    if (null == group)
    {
      localeBundlePath = englishBundlePath;
      localeName = DEFAULT_LOCALE;
    }

    var al = new Zenmetor.AssetMapping.AssetBundleGroupLoader( localeBundlePath );
    AssetMapper.Instance.AddGroup( al );
    Strings.Locale = localeName;
  }

  /// <summary>
  /// The first character picks the currency and the rest is the amount: "A250" adds 250 soft, "b10"
  /// adds 10 hard, and any other first letter changes nothing. Inputs shorter than two characters
  /// are ignored, and int.Parse throws FormatException if the rest is not a number.
  /// </summary>
  public void GoodsComplete(string strItem)
  {
    Debug.Log(" strItem = " + strItem);
    if (strItem.Length < 2)
      return;
    string temp = strItem.Substring(1);


    if (strItem[0] == 'A' || strItem[0] == 'a')
    {
      App.Instance().coreCtx.player.soft += int.Parse(temp);
    }
    else if (strItem[0] == 'B' || strItem[0] == 'b')
    {
      App.Instance().coreCtx.player.hard += int.Parse(temp);
    }
  }
}
