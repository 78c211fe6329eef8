/*
 * Persistent MonoBehaviour that turns Unity lifecycle callbacks and plugin messages into app
 * behaviour. Update raises an every-frame event plus throttled 100 ms and 300 ms events, and the
 * pause, focus and destroy callbacks are re-raised as C# events that other code, such as
 * TapjoyHandler, subscribes to. Start sets up notifications, ads, purchases and the wallet helper.
 * The camelCase handlers such as onNotificationAlert are reached by method name on this
 * GameObject, whose name is passed to the plugins, so those names must stay in step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.Plugins.AInAppPurchase;
using Zenmetor.Plugins.AInAppPurchase.Implementation;
using System.Diagnostics;

public class UnityApplication : MonoBehaviour
{
    // //////////////////////////////////////////////////////////////////////////////

    #region Events

    public event Action OnUpdate;
    public event Action OnUpdate300Ms;
    public event Action OnUpdate100Ms;
    public event Action<bool> OnAppPause;
    public event Action<bool> OnAppFocusChanged;
    public event Action OnAppDestroy;

    #endregion

    /// <summary>
    /// Set to true whenever the notification prompt answers.
    /// </summary>
    public bool showUnpackingMessage;
    public bool unpackingMessageShown;

    // //////////////////////////////////////////////////////////////////////////////

    #region Android only Fields

    public float Android_CameraNearPlane = 1.5f;

    #endregion

    // //////////////////////////////////////////////////////////////////////////////

    #region Lifecycle functions

    void OnApplicationQuit()
    {
        // Quitting is handled as a pause, so the analytics session is ended.
        OnApplicationPause(true);
    }

    void OnApplicationPause(bool pause)
    {
        LangUtils.InvokeEvent(OnAppPause, pause);

        // On resume it re-checks the featured app for one build type, fetches and clears points,
        // restarts the analytics session and clears notifications.
        if (!pause)
        {
            string buildType = AJavaTools.Properties.GetBuildType();
            if (buildType == "google")
            {
                showFeaturedApp();
            }

            AAds.Tapjoy.GetPoints();
            AAds.Tapjoy.ClearPoints();
            
            AStats.Flurry.StartSession();

            ANotificationManager.ClearScheduledNotifications();
            ANotificationManager.ClearActiveNotifications();            
        }
        else
        {
            AStats.Flurry.EndSession();
        }
    }

    void onNotificationAlert(string info)
    {
        showUnpackingMessage = true;
        // The prompt answer arrives as text: -1 enables notifications and -2 disables them, each
        // saved under AndroidNotifications; any other number only sets showUnpackingMessage.
        int type = System.Convert.ToInt32(info);
        if(type == -1)
        {
            ANotificationManager.SetEnabled(true);
            PlayerPrefs.SetString("AndroidNotifications", "true");
            PlayerPrefs.Save();
            AStats.Flurry.LogEvent("NOTIFICATIONS_TOGGLED", "true");
        }
        else if(type == -2)
        {
            ANotificationManager.SetEnabled(false);
            PlayerPrefs.SetString("AndroidNotifications", "false");
            PlayerPrefs.Save();
            AStats.Flurry.LogEvent("NOTIFICATIONS_TOGGLED", "false");
        }
    }

    public void Update()
    {
        LangUtils.InvokeEvent(OnUpdate);

        // Each counter resets to 0 instead of subtracting, so leftover time is dropped. At a
        // steady 0.04 s per frame, the 300 ms event fires every 8 frames (0.32 s) and the 100 ms
        // event every 3 frames (0.12 s).
        timeCounter300Ms += Time.deltaTime;
        if (timeCounter300Ms > 0.3f)
        {
            timeCounter300Ms = 0f;
            LangUtils.InvokeEvent(OnUpdate300Ms);
        }

        timeCounter100Ms += Time.deltaTime;
        if (timeCounter100Ms > 0.1f)
        {
            timeCounter100Ms = 0f;
            LangUtils.InvokeEvent(OnUpdate100Ms);
        }
    }
    float timeCounter300Ms = 0f;
    float timeCounter100Ms = 0f;

    void OnApplicationFocus(bool focus)
    {
        LangUtils.InvokeEvent(OnAppFocusChanged, focus);
    }

    public static UnityApplication GetInstance()
    {
        return UnityApplication.GetGlobalComponent<UnityApplication>();
    }

    public static T GetGlobalComponent<T>()
    {
        // Searches the loaded objects on every call; a missing component goes through
        // LangUtils.Assert with a message naming the type.
        UnityEngine.Object component = UnityEngine.Object.FindObjectOfType(typeof(T));
        return (T)(object)LangUtils.Assert(component, string.Format("Global component {0} has not been found.", typeof(T).ToString()));
    }

    #endregion

    // //////////////////////////////////////////////////////////////////////////////

    #region Init/Destroy

    void Start()
    {
        // Survives scene loads and keeps the screen awake.
        UnityEngine.Object.DontDestroyOnLoad(this.gameObject);
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        AJavaTools.Init(this.gameObject);
        AJavaTools.Util.LogEventOBB();
        AJavaTools.Util.LogEventDataRestored();

        //IDE-28388 Set default notification status to enabled for first launch
        bool enabled = false;

        if (AJavaTools.Util.IsFirstLaunch())
        {
            string wasEnabled = PlayerPrefs.GetString("AndroidNotifications", "true");
            if (wasEnabled == "true")
            {
                enabled = true;
            }
        }
        else if (PlayerPrefs.GetString("AndroidNotifications") == "true")
        {
            enabled = true;            
        }
        else //NOTE switch to false if we want to change it
        {
            enabled = false;
        }
				
        // The plugin is initialized before the saved flag is applied and pending notifications are
        // cleared.
        ANotificationManager.Init(string.Empty);

        ANotificationManager.SetEnabled(enabled);
        ANotificationManager.ClearActiveNotifications();
        ANotificationManager.ClearScheduledNotifications();
        
        if (AJavaTools.Util.IsFirstLaunch())
        {
            // The answer comes back through onNotificationAlert on this object.
            AJavaTools.UI.ShowNotificationPrompt(this.gameObject.name, "onNotificationAlert");
        }
        
        AAds.Init(null);
        AAds.Tapjoy.Init(this.gameObject.name, "320x50");
        AAds.PlayHaven.Init(this.gameObject.name);

        if (AJavaTools.Util.IsFirstLaunch())
        {
            PlayerPrefs.SetInt("featuredAdCount", 0);
        }

        string buildType = AJavaTools.Properties.GetBuildType();
        if ("google" == buildType)
        {
            showFeaturedApp();
        }

        AAds.Tapjoy.GetPoints();
        AAds.Tapjoy.ClearPoints();

        AInAppPurchase.Init(this.gameObject, null);

        GWalletHelper.Init(this.gameObject);
    }

    void OnDestroy()
    {
        AInAppPurchase.Destroy();

        CFlurry.StopSession();
        CFlurry.LogEvent("AppStop", new Dictionary<string, object>());
        LangUtils.InvokeEvent(OnAppDestroy);
    }

    static public UnityApplication Init()
    {
        // Found by object name; when absent, the object and its component are created.
        GameObject obj = GameObject.Find("UnityApplication");
        if (null == obj)
        {
            obj = new GameObject("UnityApplication");
            obj.AddComponent<UnityApplication>();
        }
        
        return obj.GetComponent<UnityApplication>();
    }

    void showFeaturedApp()
    {
    }

    #endregion

    // //////////////////////////////////////////////////////////////////////////////

    #region Tapjoy and Playhaven events.

    void onTapjoyPointsReceived(string info)
    {
        // The message text is the point count; it is added to hard currency, shown as a toast and
        // then cleared.
        int points = System.Convert.ToInt32(info);
        UnityEngine.Debug.Log("Unity: onTapjoyPointsReceived: " + points);
        App.Instance().coreCtx.player.hard += points;
        AJavaTools.UI.ShowToast(points + " Zenmetor Credits Awarded!");
        AAds.Tapjoy.ClearPoints();
    }

    void onPlayHavenShouldMakePurchase(string info)
    {
        UnityEngine.Debug.Log("Unity: onPlayHavenShouldMakePurchase: " + info);

        // One product id launches AAds.Tapjoy and reports a resolution instead of asking the
        // store; every other id becomes a managed purchase request.
        if (info.Equals("com.zenmetor.tapjoy"))
        {
            AAds.Tapjoy.Launch(false);

            AAds.PlayHaven.ReportResolution(info, 1, "buy");
            return;
        }

        AInAppPurchase.RequestPurchase(info, ItemType.MANAGED, null);
    }

    void onCustomTap(string info)
    {
        // Expects four fields, controller|name|x|y; "main|btn|1.5|2" logs x 1.5 and y 2. The
        // values are only logged.
        string[] taps = info.Split('|');
        string controller = taps[0];
        string name = taps[1];
        float x = float.Parse(taps[2]);
        float y = float.Parse(taps[3]);
        UnityEngine.Debug.Log("Unity: onCustomTap [" + controller + "] " + name + " at (" + x + "," + y + ")");
    }

    void onBrandBoostItemReady(string itemKey)
    {
        UnityEngine.Debug.Log("Unity: onBrandBoostItemReady: " + itemKey);
    }

    #endregion

    void onGWalletBillingRecommendationsChanged()
    {
        GWalletHelper.Log("onGWalletBillingRecommendationsChanged()");
        // Unavailability is only logged; the store query still runs.
        if (ICInAppPurchase.GetInstance().IsAvailable() != true)
                UnityEngine.Debug.Log("Not initialized");
        QueryStoreItems();
    }
    void onGWalletSubscriptionRecommendationsChanged()
    {
        GWalletHelper.Log("onGWalletSubscriptionRecommendationsChanged()");
    }
    void onGWalletIAPRecommendationsChanged()
    {
        GWalletHelper.Log("onGWalletIAPRecommendationsChanged()");
    }
    void onGWalletBalanceChanged()
    {
        GWalletHelper.Log("onGWalletBalanceChanged()");
    }
    void onGWalletLaunchItem(string item)
    {
        GWalletHelper.Log("onGWalletLaunchItem(" + item + ")");
    }
    void onGWalletDisplayDismissed(bool prestitial)
    {
        GWalletHelper.Log("onGWalletDisplayDismissed( " + prestitial + " )");
    }

    public static void QueryStoreItems()
    {
        // Builds one SKU list: a store code per combined recommendation (subscription or IAP), the
        // eight currency packs only when no IAP recommendation is available, then the thirteen
        // numbered packs always, all sent in one query.
        IList<string> skus = new List<string>();

        for (int i = 0; i < GWalletHelper.combined_recommendations.Length; i++)
        {
            if (GWalletHelper.combined_recommendations[i].isSubscription)
            {
                skus.Add(GWalletHelper.combined_recommendations[i].sub.m_storeSkuCode);
            }
            else
            {
                skus.Add(GWalletHelper.combined_recommendations[i].iap.m_storeSkuCode);
            }
        }
        
        if (!GWalletHelper.IsIAPRecommendationAvailable())
        {
            skus.Add("com.zenmetor.epicheroes.medium_hard_pack");
            skus.Add("com.zenmetor.epicheroes.large_hard_pack");
            skus.Add("com.zenmetor.epicheroes.xl_hard_pack");
            skus.Add("com.zenmetor.epicheroes.huge_hard_pack");
            skus.Add("com.zenmetor.epicheroes.medium_soft_stack");
            skus.Add("com.zenmetor.epicheroes.large_soft_stack");
            skus.Add("com.zenmetor.epicheroes.xl_soft_stack");
            skus.Add("com.zenmetor.epicheroes.huge_soft_stack");
        }
        skus.Add("com.zenmetor.epicheroes.pack_1");
        skus.Add("com.zenmetor.epicheroes.pack_2");
        skus.Add("com.zenmetor.epicheroes.pack_3");
        skus.Add("com.zenmetor.epicheroes.pack_4");
        skus.Add("com.zenmetor.epicheroes.pack_5");
        skus.Add("com.zenmetor.epicheroes.pack_6");
        skus.Add("com.zenmetor.epicheroes.pack_7");
        skus.Add("com.zenmetor.epicheroes.pack_8");
        skus.Add("com.zenmetor.epicheroes.pack_9");
        skus.Add("com.zenmetor.epicheroes.pack_10");
        skus.Add("com.zenmetor.epicheroes.pack_11");
        skus.Add("com.zenmetor.epicheroes.pack_12");
        skus.Add("com.zenmetor.epicheroes.pack_13");
        AInAppPurchase.QueryStoreItems(skus);
    }
}
