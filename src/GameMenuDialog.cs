/*
 * A game menu dialog whose switches mirror the app's sound, music and notification settings, and
 * whose buttons open information dialogs or a legal page. Initialize copies each setting into its
 * switch, then attaches handlers that write later switch changes back to the app. It also hides
 * the music switch and several buttons found by child path. Button presses it doesn't recognise
 * fall through to the base class.
 */
using Zenmetor.Localization;
using UnityEngine;

public class GameMenuDialog : AbstractClosableButtonsDialog
{
	public SwitchButton soundButton;
	public SwitchButton musicButton;
	public SwitchButton notificationButton;
	
	protected override string GetPrefabName ()
	{
		return "GameMenuDialog";
	}

	static public GameMenuDialog ShowDialog(App app)
	{
		GameMenuDialog dialog = ShowDialog(app, "GameMenu") as GameMenuDialog;
		dialog.Initialize();
		return dialog;
	}
	
	void Initialize()
	{
		soundButton.switchedON = _app.isSoundsEnabled;
		musicButton.switchedON = _app.isMusicEnabled;
		notificationButton.switchedON = _app.isLNEnabled;
		soundButton.OnButtonSwitched += Handle_SoundButtonSwitched;
		musicButton.OnButtonSwitched += Handle_MusicButtonSwitched;
		notificationButton.OnButtonSwitched += Handle_NotificationSwitched;
		
		// The notification switch takes the music switch's position, and the music switch is
		// hidden at the end of this method.
		notificationButton.transform.position = musicButton.transform.position;

		GameObject gameCenterButton = transform.Find("Shift/Buttons/GameCenterButton").gameObject;
		if (gameCenterButton != null)
		{
			gameCenterButton.SetActiveRecursively(false);
		}
		
		GameObject moreGamesButton = transform.Find("Shift/Buttons/MoreGamesButton").gameObject;
		if (moreGamesButton != null)
		{
			moreGamesButton.SetActiveRecursively(false);
		}
		
		GameObject privacyTermsButton = transform.Find("Shift/Buttons/PrivacyTermsButton").gameObject;
		if (privacyTermsButton != null)
		{
			privacyTermsButton.SetActiveRecursively(false);
		}
		
		musicButton.gameObject.SetActiveRecursively (false);
	}
	
	/// <summary>
	/// About, credits and help close this dialog before opening their text dialog. The about text
	/// is formatted with a localized title and the build's bundle version.
	/// </summary>
	protected override void OnButtonPressed(string buttonID)
	{
		if(buttonID == "more_games")
		{
			PlayHavenHandler.Handle_MoreGamesClick ();
		}
		else if(buttonID == "about")
		{
			CloseDialog();
			AboutDialog.ShowAboutDialog(_app, Strings.GetString("About"), System.String.Format( Strings.GetString("IDS_ABOUT_TEXT"), Strings.GetString("Epic Heroes"), Zenmetor.UnityBuildSystem.BuildInfo.bundleVersion ));
		}
		else if(buttonID == "privacy")
		{
            // The legal page opens only after the internet check passes; otherwise the press does
            // nothing.
            if(_app.CheckInternetConnection())
            {
                Application.OpenURL("http://www.publisher.example/legal");
            }
		}
		else if(buttonID == "credits")
		{
			CloseDialog();
			AboutDialog.ShowAboutDialog(_app, Strings.GetString("Credits"), Strings.GetString("IDS_CREDITS_TEXT"));
		}
		else if(buttonID == "help")
		{
			CloseDialog();
			AboutDialog.ShowHelpDialog(_app, Strings.GetString("Help"), Strings.GetString("IDS_HELP_TEXT"));
		}
		else
		{
			base.OnButtonPressed(buttonID);
		}
	}
	
	void Handle_SoundButtonSwitched(bool switcher)
	{
		_app.isSoundsEnabled = switcher;
	}
	
	void Handle_MusicButtonSwitched(bool switcher)
	{
		_app.isMusicEnabled = switcher;
	}
	
	void Handle_NotificationSwitched(bool switcher)
	{
		_app.isLNEnabled = switcher;
	}
}
