/// <summary>
/// Starts the analytics, server time, ad and notification services once; a static flag makes later
/// Init calls return early.
/// </summary>
public class ExternalComponents
{
    private static bool _initWasCalled = false;
    public static void Init() {
        if (_initWasCalled)
            return;
        
        AStats.Init();
        AStats.Flurry.StartSession();
        ServerTime.Init(true);
        PlayHavenHandler.Init();
        GameNotifications.InitUrbanAirship();
        GameAnalytics.InitMobileAppTracking();
        
        // Set last, so if a service call throws, a later Init runs every call again.
        _initWasCalled = true;
    }

    public static bool isInited() {
        return _initWasCalled;
    }
}
