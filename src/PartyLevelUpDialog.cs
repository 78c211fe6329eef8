/*
 * Grants hard currency for party levels gained since the last reward. ShowDialog opens the dialog
 * once the party level is at least one configured step above the last rewarded level. Initialize
 * computes the milestone level and the reward. Closing by either button or by Escape pays out,
 * stores the level and plays the out-animation. The _closing flag makes the payout happen once
 * even if close is triggered several times.
 */
using System;
using Zenmetor.Localization;
using UnityEngine;
using Object=UnityEngine.Object;

public class PartyLevelUpDialog : AbstractDialog
{
    public SpriteText TitleLabel;
    public SpriteText RewardLabel;
    public SpriteText RewardLabelShadow;
    public SpriteText MessageLabel;
    public UIButton OkButton;
    public UIButton CloseButton;
    public UIAnimationCurves CurvesBackgroundIn;
    public UIAnimationCurves CurvesContentIn;

    private int _reward;
    private int _level;
    private bool _closing;

    public static void ShowDialog(App app)
    {
        int playerPartyLevel = app.coreCtx.partyLevel;
        int levelUpEveryDiv = app.conf.player.levelUpHeroStatesEachLevel;
        int buffedLevel = (int)app.coreCtx.player.lastRewardedPartyLevel;
        // With a step of 5, party level 12 and last rewarded level 5, the gap is 12 - 5 = 7, which
        // is at least 5, so the dialog opens.
        if (playerPartyLevel - buffedLevel >= levelUpEveryDiv)
        {
            PartyLevelUpDialog dlg = AbstractDialog.ShowDialog(app, "PartyLevelUpDialog") as PartyLevelUpDialog;
            dlg.Initialize();
        }
    }

    protected override string GetPrefabName()
    {
        return "PartyLevelUpDialog";
    }

    private void Initialize()
    {
        int playerPartyLevel = _app.coreCtx.partyLevel;
        int levelUpEveryDiv = _app.conf.player.levelUpHeroStatesEachLevel;
        int buffedLevel = (int)_app.coreCtx.player.lastRewardedPartyLevel;
        // Rounds the party level down to a multiple of the step: 12 / 5 * 5 = 10. This value fills
        // the title and later becomes the last rewarded level.
        _level = (playerPartyLevel / levelUpEveryDiv) * levelUpEveryDiv;

        // Counts the whole steps gained since the last reward and multiplies by the per-step
        // amount. (12 - 5) / 5 = 1 step, so several skipped steps are paid together in one go.
        _reward = (playerPartyLevel - buffedLevel)/levelUpEveryDiv;
        _reward *= _app.conf.player.hardRewardLevelUpHeroStates;

        RewardLabel.Text = _reward.ToString();
        RewardLabelShadow.Text = RewardLabel.Text;
        MessageLabel.Text = Strings.GetString("IDS_PARTY_LEVEL_UP_DIALOG_MESSAGE");
        string title = Strings.GetString("IDS_PARTY_LEVEL_UP_DIALOG_TITLE");
        TitleLabel.Text = string.Format(title, _level);

        OkButton.GetComponent<ButtonProcessor>().OnButtonPressed += OnCloseButtonPressed;
        CloseButton.GetComponent<ButtonProcessor>().OnButtonPressed += OnCloseButtonPressed;
        StartAnimationIn();
    }

    private void Update ()
    {
    	// Outside the tutorial, Escape closes the dialog like a button press and also clears the
    	// app's popUpShown flag.
    	if (Input.GetKeyUp(KeyCode.Escape) && !_app.coreCtx.isTutorial)
    	{
    		_app.popUpShown = false;
    		OnCloseButtonPressed();
    	}
    }

    private void OnCloseButtonPressed()
    {
        // Repeated presses, or Escape during the out-animation, return here, so the reward is
        // never added twice.
        if (_closing)
            return;
        _closing = true;
        _app.saveFlags.Set(SaveManager.SaveType.Core);
        _app.coreCtx.player.lastRewardedPartyLevel = _level;
        // A zero reward skips both the currency grant and the analytics event.
        if (_reward > 0)
        {
            _app.coreCtx.player.AddMoney("hard", _reward);
            GameAnalytics.LogFlurry_CURRENCY_FAUCET(GameAnalytics.FAUCET.PartyLevelUp, true, _reward, _app.coreCtx.partyLevel.ToString());
        }
        StartAnimationOut();
    }

    private void StartAnimationIn()
    {
        CurvesBackgroundIn.CollectElements();
        CurvesContentIn.CollectElements();
        CurvesBackgroundIn.SetRelativeTime(0.0f);
        CurvesContentIn.SetRelativeTime(0.0f);

        ActionSequence sequence = new ActionSequence();
        sequence.Add(new Action_CallCompleteOnTerminate(
                         () => UIManager.instance.blockInput = true));
        sequence.Add(new Action_RealtimeCurves(CurvesBackgroundIn));
        // The level-up sound plays between the background curves and the content curves.
        sequence.Add(new Action_CallCompleteOnTerminate(
                         () => _app.soundManager.PlaySoundByID("PartyLevelUp")));
        sequence.Add(new Action_RealtimeCurves(CurvesContentIn));
        sequence.Add(new Action_CallCompleteOnTerminate(
                         () => UIManager.instance.blockInput = false));
        sequence.Start();
    }

    private void StartAnimationOut()
    {
        ActionSequence sequence = new ActionSequence();
        sequence.Add(new Action_CallCompleteOnTerminate(
                         () => UIManager.instance.blockInput = true));
        sequence.Add(new ActionAccord(
                         new ActionSequence(new Action_RealtimeDelay(_app, 0.25f), // wait until content appear
                                            new Action_RealtimeCurves(CurvesBackgroundIn, -1)),
                         new Action_RealtimeCurves(CurvesContentIn, -1)));
        sequence.Add(new Action_CallCompleteOnTerminate(
                         () => UIManager.instance.blockInput = false));
        sequence.Add(new Action_CallCompleteOnTerminate(
                         () => CloseDialog()));
        sequence.Start();
    }
}
