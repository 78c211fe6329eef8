/*
 * Drives the boot scene: Awake initialises the application services, registers callbacks on
 * DynamicContent, sets the QUALITY AB-testing parameter and starts the content update.
 * DynamicContent then reports back through the four callbacks. Each one either shows a dialog on
 * the Boot component's BootGui or, on success, runs a frame-paced sequence that hides the GUI and
 * loads "game". Meanwhile Update animates the loading label every half second and polls
 * UpdateBundlesState for a text description of progress. Retrying after a failure reloads the
 * "Boot" level, so the whole Awake setup runs again.
 */
using System;
using UnityEngine;
using Zenmetor.AssetBundles;
using Zenmetor.DynamicContentPipeline;
using Zenmetor.ABTesting;
using System.IO;
using static AJavaTools;

public class BootDevice : MonoBehaviour
{
    // Logger for this class
    class Logger : LoggerSingleton<Logger> { public Logger() { LoggerSingleton<Logger>.SetLoggerName("Boot"); } }
    
    private string _previousBundleState = string.Empty;
    private Boot _boot = null;
    private float _loadingDotTime = 0;
    private int _loadingIndex = 0;

    private void Awake()
    {
        UI.StartIndeterminateProgress(17);
        
        UnityApplication.Init();
        
        ExternalComponents.Init();
        
        // Every callback below reaches the dialogs through this component, so a Boot component
        // must sit on the same GameObject.
        _boot = gameObject.GetComponent<Boot>();

        DownloadManager.ThreadCount = 1;

        DynamicContent.TimeInterval = 60;
        // The callbacks are assigned before Init and StartContentUpdate so they are in place when
        // DynamicContent starts reporting.
        DynamicContent.OnForcedBinariesUpdate = OnForcedBinariesUpdate;
        DynamicContent.OnAvailableBinariesUpdate = OnAvailableBinariesUpdate;
        DynamicContent.OnFail = OnFail;
        DynamicContent.OnSuccess = OnSuccess;
        DynamicContent.Init(
            "http://dynamic-content.example/epicheroes-stage/"
            );

        // The cache path includes the build tag, so each build reads and writes its own
        // storeOverride file in the temporary cache.
        CustomConfigs.RegisterABTestedDownloadableFile(
            "StoreOverrideUrls",
            Path.Combine(Application.temporaryCachePath, "storeOverride_"+Zenmetor.UnityBuildSystem.BuildInfo.buildTag+".xml"),
            App.configsPath + "storeOverride.xml"
        );

        // Runs before StartContentUpdate so the QUALITY parameter is already set when the update
        // begins.
        SetupAssetBundles();
        DynamicContent.StartContentUpdate();
    }

    private void SetupAssetBundles()
    {
        // HIGH is the default, and LOW replaces it only when QualitySetter.LowAssetBundles()
        // returns true.
        ABTesting.parameters.Set("QUALITY", "HIGH");
        if (QualitySetter.LowAssetBundles())
        {
            ABTesting.parameters.Set("QUALITY", "LOW");
        }
    }

    private void OnForcedBinariesUpdate()
    {
        UI.StopIndeterminateProgress();
        // The dialog's only action opens the update URL and quits, so there is no path back into
        // the game from here.
        _boot.BootGui.SwitchToForcedUpdateDialog(delegate
        {
            Application.OpenURL(ForcedUpdate.GetUpdateURL());
            Application.Quit();
        });
    }

    private void OnFail()
    {
        UI.StopIndeterminateProgress();
        // Retry reloads the Boot level, which runs this Awake again and restarts the whole content
        // check.
        _boot.BootGui.SwitchToConnectionErrorDialog(delegate
        {
            Application.LoadLevel("Boot");
        });
    }

    private bool OnAvailableBinariesUpdate()
    {
        UI.StopIndeterminateProgress();
        _boot.BootGui.SwitchToAvailableUpdateDialog(
            delegate
            {
                Application.OpenURL(ForcedUpdate.GetUpdateURL());
                Application.Quit();
            },
            delegate
            {
                // Rejecting the optional update hides the dialog and shows the loading label
                // again.
                _boot.BootGui.SwitchToLoadingLabel();
            });

        return false;
    }

    private void OnSuccess()
    {
        // Two frame waits pass before the GUI is deactivated. The preload step runs next, and one
        // more frame passes before the Loader for "game" is started.
        ActionSequence sequence = new ActionSequence(
            new ActionWait1Frame(),
            new ActionWait1Frame(),
            new ActionCall(delegate { _boot.BootGui.Deactivate(); }),
            new Action_PreloadGameInitialize(),
            new ActionWait1Frame(),
            new Loader("game", null, false));

        sequence.Start();
    }


    /// <summary>
    /// Create string sentence which explain current state of Dynamic Content.
    /// </summary>
    private string UpdateBundlesState()
    {
        // The checks run from the earliest stage to the latest. If AssetBundlesIndexInfo is null
        // after AB testing is ready, the result stays "Unknown state".
        string message = "Unknown state";

        Resolution abResolution = DynamicContent.ABTestingResolution;
        if (abResolution == null)
        {
            message = "Waiting for ABTesting...";
            return message;
        }

        if (abResolution.Ready == false)
        {
            message = "ABTesting...";
            return message;
        }

        IndexInfo iIndexInfo =  DynamicContent.AssetBundlesIndexInfo;
        if (iIndexInfo != null)
        {
            message = "Checking for asset bundles...";

            if (iIndexInfo.state == IndexInfo.State.Downloading)
            {
                if (iIndexInfo.downloadInfo == null) 
                {
                    message = "Preparing to start to download index...";
                }
                else if (iIndexInfo.downloadInfo.state != DownloadManager.Info.State.Downloaded)
                {
                    message = "Loading index file...";
                }
                else if (iIndexInfo.downloadInfo.state == DownloadManager.Info.State.Downloaded)
                {
                    AssetBundleInfo[] iAssetBundles = iIndexInfo.assetBundleInfo;

                    // If several bundles are receiving at once, the last one in the array names
                    // the message. If none is, the text stays "Checking for asset bundles...".
                    foreach (AssetBundleInfo iBundle in iAssetBundles)
                    {
                        if (iBundle.downloadInfo.state == DownloadManager.Info.State.Receiving)
                        {
                            message = "Loading asset bundle " + iBundle.Filename + "...";
                        }
                    }
                }
            }

            if (iIndexInfo.state == IndexInfo.State.Failed)
            {
                message = "Cannot load asset bundles";
            }

            if (iIndexInfo.state == IndexInfo.State.Succeeded)
            {
                message = "Asset bundles are loaded";
      
                // This runs on every poll while the index has succeeded, cancelling the unpacking
                // alert that Update showed on first launch.
                if(UnityApplication.GetInstance().unpackingMessageShown)
                    UI.CancelAlert();
            }
        }
        return message;
    }

    private void Update()
    {
        int loadPercent = Mathf.FloorToInt(100.0f * DynamicContent.Progress);

        // _loadingDotTime starts at 0, so the first frame updates the label at once. After each
        // tick it is reset to 0.5 seconds.
        _loadingDotTime -= Time.deltaTime;
        if (_loadingDotTime <= 0)
        {
            // After the first tick (index 0, three spaces), _loadingIndex cycles from 1 to 6,
            // giving dot counts 1,2,3,2,1,0. Padding keeps the text three characters wide: 1 gives
            // ".  ", 3 gives "...", 4 gives " ..", 5 gives "  ." and 6 gives "   ".
            int dotCount = _loadingIndex;
            if (dotCount > 3)
            {
                dotCount = 6 - dotCount;
            }
            string dots = string.Empty;
            if (dotCount > 0)
            {
                dots = new string('.', dotCount);
            }
            if (_loadingIndex < 3)
            {
                dots = dots.PadRight(3, ' ');
            }
            else if (_loadingIndex > 3)
            {
                dots = dots.PadLeft(3, ' ');
            }

            // The alert appears once, because both flags are flipped and later ticks take the else
            // branch. The label text is not updated on the tick that shows it.
            if(Util.IsFirstLaunch() && UnityApplication.GetInstance().showUnpackingMessage)
            {
                UI.ShowAlert(UI.GetString("unpacking_text"), UI.GetString("info_text"), string.Empty);
					
                UI.SetAlertDimBehind(false);
                UI.SetAlertGravity(49, 0, 0);
                UI.SetAlertModeless(true);
				
                UnityApplication.GetInstance().showUnpackingMessage = false;
                UnityApplication.GetInstance().unpackingMessageShown = true;
            }
            else
            {
                _boot.BootGui.SetLoadingLabelText("Loading" + dots);
            }

            _loadingIndex++;
            if (_loadingIndex > 6)
            {
                _loadingIndex = 1;
            }
            _loadingDotTime = 0.5f;
        }
       
        // The state text is recomputed every frame and stored in _previousBundleState only when it
        // changes.
        string bundlesState = UpdateBundlesState();
        if (_previousBundleState != bundlesState) 
        {
            _previousBundleState = bundlesState;
        }
        
    }
}
