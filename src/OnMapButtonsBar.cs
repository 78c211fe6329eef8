/*
 * Runs the map's bottom button bar. The heroes and store buttons switch from the map to the named
 * UI screen, and a badge on the heroes button shows unspent skill points. A coroutine places a
 * one-off pointer on the heroes button when a hero needs training or has finished it. The cheat
 * handlers unlock map content or queue every scripted dialog. Init with a non-null context must
 * come first, because every other method reads _uiCtx.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class OnMapButtonsBar : MonoBehaviour
{
	public ButtonProcessor heroesButton;
	public ButtonProcessor storeButton;
	public ButtonProcessor DEBUG_storeButton;
	public ButtonProcessor CHEAT_button;
	public UISpritesAlligner alligner;
	
	public GameObject heroesButtonCounter;
	public SpriteText heroesButtonCounterValue;
	
	private UIContext _uiCtx;

	//////////////////////////////////////////////////
	// Public methods
	//////////////////////////////////////////////////
	public void Init(UIContext uiCtx)
	{
		// The debug store button is hidden on every Init, before the context check.
		DEBUG_storeButton.gameObject.SetActiveRecursively(false);
		// With a null context nothing is subscribed, and the skill point counter and the training
		// check, which both read _uiCtx, are not started.
		if (uiCtx != null)
		{
			_uiCtx = uiCtx;
			heroesButton.OnButtonPressed += OpenHeroesUIScreen;
			storeButton.OnButtonPressed  += OpenStoreUIScreen;
			
			alligner.Reposition();
			
			UpdateSkillsPointCounter();
			StartCoroutine(CheckTrainingFinished());
		}
	}
	
	public void UpdateSkillsPointCounter()
	{
		// The badge shows only for a positive total; zero or less hides it.
		int pointsCount = _uiCtx.app.coreCtx.player.GetTotalUnspentSkillPoints(_uiCtx.app.coreCtx);
		if (pointsCount > 0)
		{
			heroesButtonCounter.SetActiveRecursively(true);
			heroesButtonCounterValue.Text = pointsCount.ToString();
		}
		else
		{
			heroesButtonCounter.SetActiveRecursively(false);
		}
	}
	
	//////////////////////////////////////////////////
	// Private methods
	//////////////////////////////////////////////////
	private void OpenHeroesUIScreen()
	{
		// The screen switches only when no dialog is queued; a tap while a dialog is pending is
		// ignored, not deferred.
		if (_uiCtx.app.dialogsQueue.IsEmpty())
		{
			_uiCtx.app.atMap = false;
			_uiCtx.app.inCombat = false;
			
			GameAnalytics.LogFlurry_HERO_MENU_BUTTON_TAP();
			
			UIContextStartUpProfile profile = new UIContextStartUpProfile();
			profile.screenNameToStart = "Heroes";
			_uiCtx.app.SwitchToUIScreenFromMap(profile);
		}
	}
	
	private void OpenStoreUIScreen()
	{
		if (_uiCtx.app.dialogsQueue.IsEmpty())
		{
			_uiCtx.app.atMap = false;
			_uiCtx.app.inCombat = false;
			
			GameAnalytics.LogFlurry_STORE_BUTTON_TAP();
			
			UIContextStartUpProfile profile = new UIContextStartUpProfile();
			profile.screenNameToStart = "Store";
			_uiCtx.app.SwitchToUIScreenFromMap(profile);
		}
	}
	
	private void OpenDEBUGStoreUIScreen()
	{
		UIContextStartUpProfile profile = new UIContextStartUpProfile();
		profile.screenNameToStart = "Store";
		// The debug flag is set both on the start-up profile and on the context, and the context
		// flag is set after the switch call.
		profile.debugStore = true;
		_uiCtx.app.SwitchToUIScreenFromMap(profile);
		_uiCtx.debugStore = true;
	}
	
	private void Handle_cheatButtonTap()
	{
		List<DialogButtonData> buttons = new List<DialogButtonData>();
		buttons.Add(new DialogButtonData("dialogs", "Dialogs"));
		buttons.Add(new DialogButtonData("blockers", "Blockers"));
		buttons.Add(new DialogButtonData("missions", "Missions"));
		
		StandardDialog dialog = StandardDialog.ShowDialog(_uiCtx.app,
			buttons,
			"Behold the cheat menu!",
			"Choose what you want to test today, mortal.",
			true);
		
		dialog.ButtonPressed += Handle_cheatDialogButtonTapped;
	}
	
	private void Handle_cheatDialogButtonTapped(string buttonID)
	{
		if (buttonID == "dialogs")
		{
			List<CueRef> cueRefs = Reference.GetList<CueRef>();
			List<string> dialogIds = new List<string>(16);
			
			// populate the list wih all cue ids
			foreach (CueRef cueRef in cueRefs)
			{
				// Cue refs without a dialog id are skipped, and the rest are queued in
				// reference-list order with one show-dialog action each, so a repeated id is shown
				// more than once.
				if (string.IsNullOrEmpty(cueRef.dialogId))
				{
					continue;
				}
				
				dialogIds.Add(cueRef.dialogId);
			}
			
			if (dialogIds.Count == 0)
			{
				return; // don't build an empty action
			}
			
			// create an action that will contain all others as subactions to play
			ActionSequence actionSequence = new ActionSequence();
			for (int i=0; i<dialogIds.Count; ++i)
			{
				actionSequence.Add( new MapAction_ShowDialog(_uiCtx.app.mapCtx, dialogIds[i]) );
			}
			
			actionSequence.Start();
		}
		else if (buttonID == "blockers")
		{
			_uiCtx.app.mapCtx.UnblockAllBlockers();
		}
		else if (buttonID == "missions")
		{
			_uiCtx.missionManager.UnlockAllMissions();
			// After all missions are unlocked, an action that updates the map encounter state is
			// started.
			new MapAction_UpdateMapEncountersState(_uiCtx.app.mapCtx).Start();
		}
	}
	
	private IEnumerator CheckTrainingFinished()
	{
		// This first yield delays the first check until one frame after Init.
		yield return null;
		
		while (true)
		{
			List<Hero> heroes = _uiCtx.app.coreCtx.heroes.Get();
			bool haveTrainingComplete = false;
			bool haveNeedTraining = false;
			foreach (Hero hero in heroes)
			{
				// A fresh training state is built and updated for each hero on each pass;
				// TRAINING_COMPLETE takes precedence over NEED_TRAINING when different heroes are
				// in different states.
				HeroTrainingState state = new  HeroTrainingState(hero, _uiCtx.app);
				state.Update();
				HeroTrainingState.State s = state.GetState();
				if (s == HeroTrainingState.State.TRAINING_COMPLETE)
				{
					haveTrainingComplete = true;
				}
				else if (s == HeroTrainingState.State.NEED_TRAINING)
				{
					haveNeedTraining = true;
				}
			}
			if (haveNeedTraining || haveTrainingComplete) 
			{
				// The pointer becomes a child of the heroes button at local offset (-110, 22,
				// -3.5), and it removes itself when that button is pressed.
				GameObject pointer = AssetBundlesUtils.CheckLoadAndInstantiatePrefab(App.uiPath + "OnMapButtonPointer");
				pointer.transform.parent = heroesButton.transform;      
				Vector3 p = Vector3.zero;
				p.y += 22;
				p.z -= 3.5f;
				p.x -= 110;
				pointer.transform.localPosition = p;
				OnMapButtonPointer pointerInstance = pointer.GetComponent<OnMapButtonPointer>();
				if (haveTrainingComplete)
				{
					pointerInstance.Initialize(heroesButton,  Zenmetor.Localization.Strings.GetString("IDS_ON_MAP_TRAINING_COMPLETE"));
				}
				else if (haveNeedTraining)
				{
					pointerInstance.Initialize(heroesButton,  Zenmetor.Localization.Strings.GetString("IDS_ON_MAP_NEED_TRAINING"));
				}
				// Only one pointer is placed per Init: the coroutine ends after placing it and
				// otherwise polls every two seconds.
				yield break;
			}
			yield return new WaitForSeconds(2);
		}
	}
}
