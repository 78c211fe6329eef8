using PlayHaven;

/// <summary>
/// Asks PlayHaven for the content of each placement as the player reaches it, and reports the
/// outcome of purchases to it. No content is asked for while an in-app purchase is under way or
/// before the app has started, and none of the regular placements during the tutorial. The game
/// launch placement is asked for once a session; the dungeon return and tutorial finish placements
/// once after the flag that arms them is set.
/// </summary>
public static class PlayHavenHandler
{
    private static CoreContext _core;
    private static bool _gameLaunchRequested = false;
    private static bool _returnFromDungeon = false;
    private static bool _tutorialFinishedInThisSession = false;
    private static bool _suspendBecauseIAP = false;

    /// <summary>
    /// The content request of the screen being shown; 0 for none.
    /// </summary>
    private static int _contentRequestId = 0;

    /// <summary>
    /// Called once when the app boots, so a new session begins.
    /// </summary>
    public static void Init()
    {
        _gameLaunchRequested = false;
        _tutorialFinishedInThisSession = false;
    }

    public static void Start(CoreContext core)
    {
        _core = core;
    }

    public static void Finish()
    {
        _core = null;
        _returnFromDungeon = false;
        _suspendBecauseIAP = false;
        _contentRequestId = 0;
    }

    private static void RequestContent(string placement, bool inTutorial)
    {
        if (_core == null || _suspendBecauseIAP || _core.isTutorial != inTutorial)
        {
            return;
        }
        _contentRequestId = PlayHavenManager.ContentRequest(placement);
    }

    /// <summary>
    /// The content asked for the screen being left is dropped.
    /// </summary>
    public static void Handle_ContextShutdown()
    {
        _contentRequestId = 0;
    }

    public static void Handle_GameLaunch()
    {
        if (_gameLaunchRequested || _core == null || _core.isTutorial)
        {
            return;
        }
        _gameLaunchRequested = true;
        RequestContent("game_launch", false);
    }

    public static void SetReturnFromDungeon()
    {
        _returnFromDungeon = true;
    }

    public static void Handle_ReturnedFromDungeon()
    {
        if (_returnFromDungeon)
        {
            _returnFromDungeon = false;
            RequestContent("return_from_dungeon", false);
        }
    }

    public static void SetTutorialFinishedInThisSession()
    {
        _tutorialFinishedInThisSession = true;
    }

    public static void Handle_TutorialFinishedInThisSession()
    {
        if (_tutorialFinishedInThisSession)
        {
            _tutorialFinishedInThisSession = false;
            RequestContent("tutorial_finished", false);
        }
    }

    public static void Handle_TutorialStart()
    {
        RequestContent("tutorial_start", true);
    }

    public static void Handle_TutorialStoreEnter()
    {
        RequestContent("tutorial_store", true);
    }

    public static void Handle_BankStart()
    {
        RequestContent("bank_launch", false);
    }

    public static void Handle_StoreLaunch()
    {
        RequestContent("store_launch", false);
    }

    public static void Handle_HeroGridLaunch()
    {
        RequestContent("hero_grid_launch", false);
    }

    public static void Handle_TapJoyClosed()
    {
        RequestContent("tapjoy_closed", false);
    }

    public static void Handle_IAPCancelledInStore()
    {
        RequestContent("iap_cancelled", false);
    }

    /// <summary>
    /// The player asked for it, so it is shown in the tutorial too.
    /// </summary>
    public static void Handle_MoreGamesClick()
    {
        if (_core == null)
        {
            return;
        }
        _contentRequestId = PlayHavenManager.ContentRequest("more_games");
    }

    /// <summary>
    /// Content stays off until the purchase's outcome has been reported.
    /// </summary>
    public static void SetSuspendBecauseIAP()
    {
        _suspendBecauseIAP = true;
    }

    /// <summary>
    /// Reports the outcome of a purchase that PlayHaven offered, and lets content show again.
    /// </summary>
    public static void Handle_SendVGPTracking(ICInAppPurchase.TRANSACTION_STATE status)
    {
        _suspendBecauseIAP = false;
        PlayHavenManager.ProductPurchaseResolutionRequest(ToResolution(status));
    }

    public static void Handle_SendIAPTracking(string productId, ICInAppPurchase.TRANSACTION_STATE status)
    {
        PlayHavenManager.SendIAPTrackingRequest(productId, 1, ToResolution(status));
    }

    private static PurchaseResolution ToResolution(ICInAppPurchase.TRANSACTION_STATE status)
    {
        switch (status)
        {
            case ICInAppPurchase.TRANSACTION_STATE.SUCCESS:
                return PurchaseResolution.Buy;
            case ICInAppPurchase.TRANSACTION_STATE.CANCELLED:
                return PurchaseResolution.Cancel;
            default:
                return PurchaseResolution.Error;
        }
    }
}
