/*
 * Coordinates the heroes screen. It listens to the party ribbon and the heroes grid, turns their
 * taps into Hero.slot changes, training, screen switches and analytics, then redraws both through
 * UpdateContent. Party membership is held only in the slot: -1 to -4 are ribbon positions and 0
 * means the hero is outside the party. SetContent must run before the handlers, since they all
 * read the stored context. The tutorial helpers point a finger at a button and call
 * SetUILockUntilClick on it.
 */
using UnityEngine;
using Zenmetor.Localization;
using System.Linq;
using System;

public class HeroesGridGUI : MonoBehaviour
{
    public PartyRibbon partyRibbon;
    public HeroesGrid heroesGrid;

    private IShopConfigProvider shopConfig;
    private CoreContext ctx;

    public void Awake()
    {
        // Attach behavior methods to party ribbon and heroes grid events.
        partyRibbon.OnHeroSlotSelectedByUser += Handle_PartySlotTappedByUser;
        heroesGrid.OnHeroAssignAttempt += Handle_HeroAssignAttempt;
        heroesGrid.OnHeroDismissAttempt += Handle_HeroDismissAttempt;
        heroesGrid.OnHeroHireAttempt += Handle_HeroHireAttempt;
        heroesGrid.OnHeroNonContextClick += Handle_HeroItemTappedByUser;
        heroesGrid.OnHeroSpendPointsAttempt += Handle_SpendPointsAttempt;
        heroesGrid.OnHeroTrainAttempt += Handle_HeroTrainAttempt;
        heroesGrid.OnHeroTrainSpeedUpAttempt += Handle_HeroTrainSpeedUpAttempt;
        heroesGrid.OnHeroTrainFinished += Handle_HeroTrainFinished;
        heroesGrid.OnHeroLevelUpCollect += Handle_HeroLevelUpCollect;
        heroesGrid.OnHeroAddBonusSkillPoint += Handle_HeroAddBonusSkillPoint;

        // x is half the ribbon width plus sideProportion of the screen width left after removing
        // two UI columns; y is half the ribbon height and z is kept.
        float width = partyRibbon.GetComponent<SpriteRoot>().width;
        float ezWidth = UIScreen.GetEZWidth();
        float zoomFreeWidth = ezWidth - UIScreen.uiColumnWidth * 2;

        float widthX = width / 2 + zoomFreeWidth * UIScreen.sideProportion;
        partyRibbon.transform.localPosition = new Vector3(widthX, partyRibbon.GetComponent<SpriteRoot>().height / 2, partyRibbon.transform.localPosition.z);
    }

    public void SetContent(CoreContext ctx, IShopConfigProvider shopConfig)
    {
        // Both are stored before UpdateContent, which reads them.
        this.ctx = ctx;
        this.shopConfig = shopConfig;

        UpdateContent();
        // Selecting -1 gives SelectNextEmptySlot a starting point; it then moves to the first
        // empty slot among -2, -3 and -4, and -1 stays selected if all three are taken.
        partyRibbon.SelectHeroSlot(-1);
        partyRibbon.SelectNextEmptySlot(ctx.heroesInParty);
    }

    public void Handle_Tutorial_HighlightHireButton()
    {
        //Get reference on currently tutorial target hero.
        var targetHero = ctx.tutorial.GetCfg().heroPurchased;

        //Select specified PartyRibbon slot.
        partyRibbon.SelectHeroSlot(targetHero.slot);

        //Find HeroesGridItem of tutorial-target hero
        HeroesGridItem heroGridItem = heroesGrid.Items.First(i => i.heroRef.id == targetHero.refId);
        // The item comes from First, which throws when no grid item matches the tutorial hero, so
        // the grid must already hold that hero.
        heroGridItem.gui.middleButton.SetUILockUntilClick();

        //Define ActionTutorialFinger params.
        var fingerParams = new ActionTutorialFinger.Params(ctx.app.uiCamera, heroGridItem.gui.middleButton.transform.position);
        fingerParams.autoHide = true;

        //Define highlight action
        var fingerAction = new ActionTutorialFinger(ctx.app, fingerParams);

        // Touch scrolling is switched off while the finger is shown, and turning it back on is the
        // sequence's last step.
        var containerAction = new ActionSequence();
        containerAction.Add(new ActionCall(
            delegate
            {
                heroesGrid.Grid.touchScroll = false; // Disable touch
            }
        ));

        containerAction.Add(fingerAction);

        containerAction.Add(new ActionCall(
            delegate
            {
                heroesGrid.Grid.touchScroll = true; // Enable touch
            }
        ));

        containerAction.Start();
        heroGridItem.gui.middleButton.OnButtonPressed += fingerAction.Terminate;
    }

    public void Handle_Tutorial_HighlightBackButton()
    {
        // Uses the same finger pattern as the hire highlight, but aims at the top bar's back
        // button and does not lock scrolling.
        ButtonProcessor backButton = ctx.app.uiCtx.topBar.GetComponent<TopBar>().backButton;
        backButton.SetUILockUntilClick();
        var backParams = new ActionTutorialFinger.Params(ctx.app.uiCamera, backButton.transform.position);
        backParams.autoHide = true;
        var backAction = new ActionTutorialFinger(ctx.app, backParams);
        backAction.Start();
        backButton.OnButtonPressed += backAction.Terminate;
    }

    public void UpdateContent()
    {
        partyRibbon.UpdateContent(ctx.heroesInParty);
        heroesGrid.UpdateContent(ctx, shopConfig);
    }

    private void Handle_HeroAssignAttempt(HeroesGridItem heroItem)
    {
        // Captured before the ribbon moves its selection, so the flash at the end hits the slot
        // that was just filled.
        int prevSelectedSlot = partyRibbon.currentHeroSlot;

        // Getting currently tapped hero (in party)
        var prevHero = partyRibbon.GetHeroInSlot(partyRibbon.currentHeroSlot);
        if (prevHero != null)
        {
            // Slot 0 takes the replaced hero out of the party; the tapped hero then takes over the
            // selected ribbon slot.
            prevHero.slot = 0;
            GameAnalytics.LogFlurry_HERO_DISMISSED(prevHero.refId);
        }
        var newHero = heroItem.hero;
        newHero.slot = partyRibbon.currentHeroSlot;

        GameAnalytics.LogFlurry_HERO_ADDED(newHero.refId);

        // Update portraits
        UpdateContent();
        partyRibbon.SelectNextEmptySlot(ctx.heroesInParty);
        partyRibbon.HightlightHeroSlot(prevSelectedSlot);
    }

    private void Handle_HeroDismissAttempt(HeroesGridItem heroItem)
    {
        // At least one hero must stay in the party, so a party of one or none refuses the
        // dismissal and shows a dialog.
        if (ctx.heroesInParty.Get().Count <= 1)
        {
            StandardDialog.ShowOkDialog(
                ctx.app,
                Strings.GetString("Can’t Be Dismissed!"),
                Strings.GetString("You should have at least 1 Hero in Party to start the quest!")
            );
            return;
        }
        Hero hero = heroItem.hero;
        // The selection moves to the hero's slot before the slot is cleared, so the freed slot
        // ends up selected for the next assignment.
        partyRibbon.SelectHeroSlot(hero.slot);
        hero.slot = 0;
        GameAnalytics.LogFlurry_HERO_DISMISSED(hero.refId);

        // Update portraits
        UpdateContent();
    }

    private void Handle_HeroHireAttempt(HeroesGridItem heroItem)
    {
        GameAnalytics.LogFlurry_HERO_HIRE_TAP(heroItem.heroRef.id);
        // Switches to the Packs screen first, then tells it which hero to show.
        ctx.app.uiCtx.SwitchScreenTo("Packs");
        (ctx.app.uiCtx.GetScreen("Packs") as HeroPackScreen).SetCurrentHero(heroItem.heroRef.id);
    }

    private void Handle_HeroItemTappedByUser(HeroesGridItem heroItem)
    {
        ctx.app.uiCtx.SwitchScreenTo("Store", heroItem.hero);
    }

    private void Handle_SpendPointsAttempt(HeroesGridItem heroItem)
    {
        ctx.app.uiCtx.SwitchScreenTo("Skills", heroItem.hero);
    }

    private void Handle_HeroTrainAttempt(HeroesGridItem heroItem)
    {
        GameAnalytics.LogFlurry_HERO_LEVELUP_TAP(heroItem.hero);
        // Only one hero may train at a time: any hero in TrainingState.UNDER blocks the request
        // and is named in the dialog.
        foreach (Hero hero in ctx.app.coreCtx.heroes)
        {
            if (hero.training == Hero.TrainingState.UNDER)
            {
                StandardDialog.ShowOkDialog(
                    ctx.app,
                    Strings.GetString("IDS_TRAIN_ONE_HERO_ONLY_TITLE"),
                    string.Format(Strings.GetString("IDS_TRAIN_ONE_HERO_ONLY_TEXT"),
                    hero.GetHeroRef().name));
                return;
            }
        }

        // Training is refused while the global timers report no time available.
        if (ctx.app.globalTimers.IsTimeAvailable() == false)
        {
            GameAnalytics.LogFlurry_HERO_LEVELUP_SERVERTIME_FAILED(heroItem.hero);
            StandardDialog.ShowOkDialog(
                ctx.app,
                Strings.GetString("Connection Error"),
                Strings.GetString("You cannot train hero while no internet connection available"));
            return;
        }

        // The party's only hero cannot start training.
        if (ctx.app.coreCtx.heroesInParty.Count() == 1 && ctx.app.coreCtx.heroesInParty.Contains(heroItem.hero))
        {
            StandardDialog.ShowOkDialog(
                ctx.app,
                Strings.GetString("Cannot train"),
                Strings.GetString("You cannot train your only hero in party."));
            return;
        }

        // A hero whose level is not below the number of level refs gets no dialog; this check also
        // keeps heroLevelRefs[level] in range further down.
        if (heroItem.hero.level < ctx.app.coreCtx.heroLevelRefs.Count)
        {
            HeroTrainDialog dialog = HeroTrainDialog.ShowDialog(ctx.app, heroItem.hero);
            dialog.OnTrainButtonTap +=
                delegate(int price)
                {
                    bool trainStarted = true;

                    // A hero in the party is dismissed before training starts; if it is the last
                    // one, Handle_HeroDismissAttempt shows its refusal dialog and training does
                    // not start.
                    if (ctx.heroesInParty.Contains(heroItem.hero))
                    {
                        if (ctx.heroesInParty.Get().Count <= 1)
                        {
                            trainStarted = false;
                        }

                        Handle_HeroDismissAttempt(heroItem);
                    }

                    if (trainStarted)
                    {
                        // Training time comes from the ref at the hero's current level, so a level
                        // 2 hero uses heroLevelRefs[2].
                        int trainTime = ctx.heroLevelRefs[heroItem.hero.level].timeSec;
                        GameAnalytics.LogFlurry_HERO_LEVELUP_START(heroItem.hero, price, trainTime);
                        heroItem.hero.StartTraining(ctx.app, trainTime);
                        SoundManager.PlaySound("TrainStart");

                        UpdateContent();
                    }
                };
        }
    }

    private void Handle_HeroTrainSpeedUpAttempt(HeroesGridItem heroItem)
    {
        GameAnalytics.LogFlurry_HERO_LEVELUP_SPEEDUP_TAP(heroItem.hero);
        Hero hero = heroItem.hero;

        bool error;
        string timerId = hero.trainingTimerId;
        // The speed-up dialog opens only when the hero's training timer is Present; any other
        // state does nothing here.
        TimerState timerState = ctx.app.globalTimers.CheckTimer(timerId, out error);

        if (timerState == TimerState.Present)
        {
            SpeedUpDialog dialog = SpeedUpDialog.Show(ctx.app, timerId);
            // This callback only records analytics for the purchase.
            dialog.OnPerformSpeedUp +=
                delegate(TimeSpan time, int price, string currency, bool finishNow)
                {
                    GameAnalytics.LogFlurry_HERO_LEVELUP_SPEEDUP_BUY(heroItem.hero, time, price, currency, finishNow);
                };
        }
    }

    private void Handle_HeroTrainFinished(HeroesGridItem heroItem)
    {
        GameAnalytics.LogFlurry_HERO_LEVELUP_FINISH(heroItem.hero);

        // A new HeroTrainingState is built for the item before training is completed and the level
        // raised; UpdateState below reads it.
        heroItem.trainingStateCalculator = new HeroTrainingState(heroItem.hero, ctx.app);

        heroItem.hero.CompleteTraining(ctx.app);
        heroItem.hero.LevelUp(ctx.app.coreCtx);
        // Flags core data for saving after the level change.
        ctx.app.saveFlags.Set(SaveManager.SaveType.Core);

        heroItem.UpdateState();

        // Puts the levelled hero into the party: the selected slot if it is empty, otherwise the
        // first free slot from -1 to -4. For example, if -2 is selected and taken and -1 is free,
        // the hero goes to -1. If none is free, freeSlot stays 0 and the hero stays out.
        int freeSlot = partyRibbon.currentHeroSlot;
        if (ctx.heroesInPartyDictionary.ContainsKey(freeSlot))
        {
            freeSlot = 0;
            for (var slot = -1; slot >= -4; slot--)
            {
                if (!ctx.heroesInPartyDictionary.ContainsKey(slot))
                {
                    freeSlot = slot;
                    break;
                }
            }
        }

        if (freeSlot < 0)
        {
            heroItem.hero.slot = freeSlot;
            heroItem.UpdateState();
            // Only the ribbon and this item are refreshed here, not the whole grid.
            partyRibbon.UpdateContent(ctx.heroesInParty);
            partyRibbon.SelectHeroSlot(freeSlot);
        }
    }

    private void Handle_HeroLevelUpCollect(HeroesGridItem heroItem)
    {
        // Collecting a level-up opens the Skills screen for the hero and refreshes the
        // unspent-point count on the Skills button.
        Handle_SpendPointsAttempt(heroItem);
        UpdateSkillsButton();
    }

    private void Handle_HeroAddBonusSkillPoint(HeroesGridItem heroItem)
    {
        UpdateSkillsButton();
    }

    private void Handle_PartySlotTappedByUser(int heroSlot)
    {
        // The tapped slot is selected and flashed. The grid then jumps to that slot's hero, or
        // calls HightlightAllSlackingHeroes when the slot is empty.
        partyRibbon.SelectHeroSlot(heroSlot);
        partyRibbon.HightlightHeroSlot(heroSlot);

        Hero hero = partyRibbon.GetHeroInSlot(heroSlot);

        if (hero != null)
        {
            heroesGrid.HightlightSpecifiedHero(hero);
            heroesGrid.ScrollToSpecifiedHero(hero);
        }
        else
        {
            heroesGrid.HightlightAllSlackingHeroes();
        }
    }

    public void UpdateSkillsButton()
    {
        // The Skills screen button shows the player's total unspent skill points.
        int total = ctx.player.GetTotalUnspentSkillPoints(ctx);
        ctx.app.uiCtx.sharedBackground.SetScreenButtonValue("Skills", total);
    }
}
