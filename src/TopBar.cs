/*
 * Top bar that shows hard and soft currency, party level and a back/menu button. Start caches the
 * core context and subscribes to the player's currency-change events so the labels update live. It
 * then wires the buttons and fills the content. UpdateContent and the back button do nothing until
 * Init supplies the App, so Init should come before Start. OnDestroy detaches the player events
 * while the app still exists.
 */
using System;
using UnityEngine;

public class TopBar : MonoBehaviour
{
	public SpriteText levelLabel;
	public SpriteText backButtonLabel;
	
	public ButtonProcessor backButton;
	public ButtonProcessor addHCButton;
	public ButtonProcessor addSCButton;
	public ButtonProcessor tapjoyButton;
	public Transform       coverButton;
	
	public SpriteText scLabel;
	public SpriteText hcLabel;
	
	public UIProgressBar levelBar;

	private CoreContext core;
	private App _application;
	
	public event Action OnTapJoyTapped;
	
	private void Start()
	{
		core = App.Instance().coreCtx;
		
		core.player.OnHardChanged += HCCahged;
		core.player.OnSoftChanged += SCCahged;
		
		addHCButton.OnButtonPressed += AddHCTapped;
		addSCButton.OnButtonPressed += AddSCTapped;		
		tapjoyButton.OnButtonPressed += TapJoyTapped;
		backButton.OnButtonPressed += BackButtonTapped;
		
		addHCButton.blinking = true;
		addSCButton.blinking = true;
		tapjoyButton.blinking = true;
		
		UpdateContent(core);
	}
	
	public void Init(App application)
	{
		_application = application;
	}
	
	public void UpdateContent(CoreContext ctx)
	{
		// Without Init having run, the labels keep their authored text.
		if (_application == null)
			return;
		
		// Currency is read from the core cached in Start, while the level comes from the ctx
		// argument.
		hcLabel.Text = core.player.hard.ToString();
		scLabel.Text = core.player.soft.ToString();

		// The label matches BackButtonTapped's choice: Back while uiCtx has started, Menu
		// otherwise.
		if(_application.uiCtx.started)
		{
			backButtonLabel.Text = Zenmetor.Localization.Strings.GetString("Back");
		}			
		else
		{
			backButtonLabel.Text = Zenmetor.Localization.Strings.GetString("Menu");	
		}
		
		coverButton.localScale = Vector3.zero;
		
		levelLabel.Text = ctx.partyLevel.ToString();
	}
		
	private void BackButtonTapped()
	{
		if (_application == null)
			return;

		// coverButton is scaled up while the tap is handled and collapsed again afterwards.
		coverButton.localScale = Vector3.one;
		
		// During tutorial stage STAGE_2_UI, the tap advances the tutorial instead of navigating.
		if (_application.coreCtx.isTutorial && _application.coreCtx.tutorial.stage == Tutorial.Stage.STAGE_2_UI)
		{
			_application.NextTutorialStage();			
		}
		else
		{
			if(_application.uiCtx.started) 
			{
				_application.uiCtx.BackButtonPressed();
			}
			else
			{
				GameMenuDialog.ShowDialog(_application);
			}
		}

		coverButton.localScale = Vector3.zero;
	}
	
	private void OnDestroy()
	{
		// App.Instance is needed to reach the player, so cleanup is skipped when the app is not
		// initialized.
		if (App.IsInitialized())
		{
			var app = App.Instance();
			app.coreCtx.player.OnHardChanged -= HCCahged;
			app.coreCtx.player.OnSoftChanged -= SCCahged;
			
			OnTapJoyTapped -= App.Instance().DEBUG_OnTapJoyTapped;
		}
	}
	
	/// <summary>
	/// The old value is ignored; the label just shows the new balance.
	/// </summary>
	private void HCCahged(int oldHC, int newHC)
	{
		hcLabel.Text = newHC.ToString();
	}
	
	private void SCCahged(int oldSC, int newSC)
	{
		scLabel.Text = newSC.ToString();
	}
	
	private void AddHCTapped()
	{
		GameAnalytics.LogFlurry_IAP_MENU_BUTTON_TAP();
		IAPDIalog.Show(true);
	}
	
	private void AddSCTapped()
	{
		GameAnalytics.LogFlurry_IAP_SOFT_MENU_BUTTON_TAP();
		IAPDIalog.Show(false);
	}
	
	private void TapJoyTapped()
	{
		CGlucnIAPInterface.GiftRequest();
	}
}
