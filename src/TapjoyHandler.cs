/*
 * Static glue between the game and TapjoyInterface. Init starts the SDK and hooks the app's focus
 * and destroy events, and OpenTapjoyInterface mutes audio and blocks input while the interface is
 * shown. Handle_GameUpdate, called on each game update, pays out server points and restores audio
 * and input once the interface has closed.
 */
using System;
using System.Text;
using UnityEngine;
using Zenmetor.Localization;

public class TapjoyHandler
{
    public static void Init()
    {
        bool videoCachingEnabled = QualitySetter.TapjoyVideoEnabled();
        if(videoCachingEnabled)
            TapjoyInterface.SetVideoCacheCount(0);
        TapjoyInterface.Initialize("TAPJOY_APP_ID", "TAPJOY_SECRET_KEY", videoCachingEnabled);
        GameAnalytics.LogFlurry_TAPJOY_APP_ID("TAPJOY_APP_ID");
        UnityApplication.GetInstance().OnAppFocusChanged += Handle_AppFocusChange;
        UnityApplication.GetInstance().OnAppDestroy += Handle_AppDestroy;
    }

    static void Handle_AppFocusChange(bool focus)
    {
        if(focus)
            TapjoyInterface.OnResume();
    }

    static void Handle_AppDestroy()
    {
        TapjoyInterface.Destroy();
    }

    public static void OpenTapjoyInterface(App app)
    {
        _isInterfaceOpen = true;
        app.soundManager.Muted = true;
        UIManager.instance.blockInput = true;
        TapjoyInterface.OpenTapjoyInterface();
    }

    static bool _isInterfaceOpen = false;
    public static void Handle_GameUpdate(App app)
    {
        TapjoyInterface.Update();
        uint points = TapjoyInterface.GetServerTapjoyPoints();
        // Points go into the player's hard currency, are consumed on the server and then saved;
        // the dialog is skipped during the tutorial.
        if(points > 0)
        {
            app.coreCtx.player.hard += (int)points;
            TapjoyInterface.ConsumeServerTapjoyPoints(points);
            app.Save();
            GameAnalytics.LogFlurry_TAPJOY_CURRENCY_EARNED((int)points);
            if(!app.coreCtx.isTutorial)
                StandardDialog.ShowOkDialog(app, Strings.GetString("IDS_TAPJOY_POINT_TITLE"),  String.Format(Strings.GetString("IDS_TAPJOY_POINT_MESSAGE"), points));
        }
        // Clearing _isInterfaceOpen makes the restore run once for each opening.
        if(_isInterfaceOpen && !TapjoyInterface.InterfaceIsOpen())
        {
            _isInterfaceOpen = false;
            app.soundManager.Muted = false;
            UIManager.instance.blockInput = false;
            PlayHavenHandler.Handle_TapJoyClosed();
        }
    }

}
