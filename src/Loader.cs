/*
 * Shows a loading splash while a scene load and an optional context operation run, and finishes
 * only after both are done and App is initialized. Start runs a two-step sequence: PreLoad locks
 * the UI and fetches the splash, then one frame passes before the async level load starts. After
 * that, Handle_Update runs on each global UnityApplication update. It adds real elapsed time,
 * fires OnContextDone and OnSceneDone once each, and feeds a smoothed progress value to the
 * splash. PostLoad then removes the splash and unlocks the UI when hideSplash is set.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Loader : GameAction 
{
    public event System.Action OnContextDone;
    public event System.Action OnSceneDone;

    /// <summary>
    /// The done events and finishing are held back until more than this many real seconds have
    /// accumulated, even if loading completes sooner.
    /// </summary>
    const float MIN_LOADING_TIME = 1.0f;

    float _loadingTime = 0f;
    AsyncOperation _sceneProgress = null;
    ContextAsyncOperation _contextProgress = null;
    string _levelName = string.Empty;
    LoadingGUI _loading = null;

    bool _isContextDone = false;
    bool _isSceneDone = false;

    /// <summary>
    /// When false, PostLoad leaves the splash, the UI lock and App.loadingNow in place, so a later
    /// loader can take over the same screen.
    /// </summary>
    bool _hideSplash = true;

    public Loader(string levelName, ContextAsyncOperation contextProgress, bool hideSplash)
    {
        _levelName = levelName;
        _contextProgress = contextProgress;
        _hideSplash = hideSplash;
    }

    public override void Start()
    {
    	// PreLoad runs first and the one-frame wait follows, so the splash is created a frame
    	// before LoadLevelAsync is called in the finish handler.
    	ActionSequence preLoad = new ActionSequence (new List<GameAction>() 
    		{
    			new ActionCall(() => PreLoad()),
    			new ActionWait1Frame()
    		});
    		
        preLoad.OnFinish += Handle_SequenceOnFinish;
        preLoad.Start();
        
        base.Start();

        AJavaTools.UI.StopIndeterminateProgress();
    }

    void Handle_SequenceOnFinish(GameAction obj) 
    {
        // An empty level name skips scene loading; a null _sceneProgress then counts as done in
        // Handle_Update.
        if (string.Empty != _levelName) 
		{
            _sceneProgress = Application.LoadLevelAsync(_levelName);
        }
        // Resets the clock here so the first delta covers only time since updates were subscribed,
        // not the pre-load frame.
        lastTime = Time.realtimeSinceStartup;
        UnityApplication.GetGlobalComponent<UnityApplication>().OnUpdate += Handle_Update;
    }

    /// <summary>
    /// Unsubscribes from the global update so Handle_Update stops running after the action ends.
    /// </summary>
    protected override void Release() 
    {
        UnityApplication.GetGlobalComponent<UnityApplication>().OnUpdate -= Handle_Update;
        base.Release();
    }

    float timeDelta = 0;
    float lastTime = 0;

    void Handle_Update() 
	{
        // Uses realtimeSinceStartup, so the minimum loading time is unaffected by Time.timeScale.
        timeDelta = Time.realtimeSinceStartup - lastTime;
        lastTime = Time.realtimeSinceStartup;

        _loadingTime += timeDelta;

        if (_loadingTime > MIN_LOADING_TIME) 
		{
            if (!_isContextDone) 
			{
                // A null context operation counts as finished, so OnContextDone still fires once
                // after the minimum time.
                if (null == _contextProgress || _contextProgress.isDone) 
				{
                    LangUtils.InvokeEvent(OnContextDone);
                    _isContextDone = true;
                }
            }

            if (!_isSceneDone) 
			{
                if (null == _sceneProgress || _sceneProgress.isDone) 
				{
                    LangUtils.InvokeEvent(OnSceneDone);
                    _isSceneDone = true;
                }
            }


            // Even with both parts done, finishing waits for App to be initialized; the progress
            // bar keeps updating meanwhile.
            if (_isContextDone && _isSceneDone && App.IsInitialized()) 
			{
                PostLoad();
                Finish();
                return;
            }
        }

        // Calc loading progress
        float sceneProgress = (_sceneProgress == null ? 1.0f : _sceneProgress.progress);
        float contextProgress = (_contextProgress == null ? 1.0f : _contextProgress.progress);

        float linearProgress = (sceneProgress + contextProgress) / 2.0f;

        const float preLoadingTime = 30f;
        // Pulls the averaged progress toward 1 over 30 seconds. For example, with linear 0.5 at 3
        // seconds, 3/30 = 0.1 and 0.1^0.8 ≈ 0.158, so the bar shows 0.5 + 0.5 × 0.158 ≈ 0.58. From
        // 30 seconds on, it shows 1.
        float adjustedProgress = linearProgress + (1.0f - linearProgress) * Mathf.Pow((Mathf.Min(1f, _loadingTime / preLoadingTime)), 0.8f);

        _loading.SetLoadingProgress(adjustedProgress);
    }
    
    /// <summary>
    /// Reuses any object already named LoadingSplash. Otherwise it instantiates the prefab and
    /// assigns the name, so later calls find the same instance.
    /// </summary>
    static LoadingGUI GetLoadinSplash() 
    {
        GameObject loadingSplash = GameObject.Find("LoadingSplash");
        if (null == loadingSplash) 
		{
            loadingSplash = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "LoadingSplash");
            loadingSplash.name = "LoadingSplash";
        }
        return loadingSplash.GetComponent<LoadingGUI>();
    }
    
    /// <summary>
    /// Does nothing until App is initialized, because the locker is searched for under App's UI
    /// camera.
    /// </summary>
    static void LockUI(bool lock_) 
    {
        if (App.IsInitialized()) 
		{
            Transform uiLocker = UnityUtils.FindTransform(App.Instance().uiCamera.transform, "UILocker", true);
            if (lock_) 
			{
                uiLocker.GetComponent<UILocker>().LockUI();
            }
            else 
			{
                uiLocker.GetComponent<UILocker>().UnlockUI();
            }
        }        
    }

    /// <summary>
    /// Performs the same steps as PreLoad without keeping the splash reference, so a splash can be
    /// raised before any Loader exists.
    /// </summary>
    public static void LoadingSplashTurnOn()
    {
        LockUI(true);
        GetLoadinSplash();
        if (App.IsInitialized())
        {
        	App.Instance().loadingNow = true;        
        }
    }
    
    void PreLoad() 
	{
        LockUI(true);
        _loading = GetLoadinSplash();
        if (App.IsInitialized()) 
		{
        	App.Instance().loadingNow = true;
        }
    }

    void PostLoad() 
	{
        if (null != _loading && _hideSplash) 
		{
            Object.Destroy(_loading.gameObject);
            _loading = null;
        }

        if (_hideSplash) 
		{
            LockUI(false);
        }

        if (App.IsInitialized() && _hideSplash) 
        {
            App.Instance().loadingNow = false;
        }
    }
}
