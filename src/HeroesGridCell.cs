/*
 * Renders one hero card in the heroes grid and turns taps on it into hero events. SetHero binds
 * the card to a HeroesGridItem once, loads the full portrait prefab under it, and subscribes the
 * three buttons and the portrait to handler fields. UpdateOwnStatus reads the item's state flags,
 * picks a display scenario and resets every optional element. It then shows only that scenario's
 * buttons, plates, texts and handlers. The subscriptions call whatever the handler fields hold, so
 * each UpdateOwnStatus call changes what a tap does without re-subscribing. The handlers raise the
 * card's events with the bound item, which HeroesGrid forwards.
 */
using System;

using UnityEngine;

public class HeroesGridCell : MonoBehaviour
{
    /// <summary>
    /// Each event carries the bound HeroesGridItem; HeroesGrid copies its own handlers into these
    /// when it creates the item.
    /// </summary>
    public event Action<HeroesGridItem> OnHeroHireAttempt;

    public event Action<HeroesGridItem> OnHeroAssignAttempt;

    public event Action<HeroesGridItem> OnHeroDismissAttempt;

    public event Action<HeroesGridItem> OnHeroTrainAttempt;

    public event Action<HeroesGridItem> OnHeroTrainSpeedUpAttempt;

    public event Action<HeroesGridItem> OnHeroNonContextPortraitClick;

    public event Action<HeroesGridItem> OnHeroSpendPointsClick;

    public CustomButton leftButton;
    public CustomButton rightButton;
    public CustomButton middleButton;
    public GameObject pricePlate;
    public SpriteText priceText;
    public GameObject scIcon;
    public GameObject hcIcon;
    public PackedSprite ribbon;
    public SpriteText ribbonText;
    public GameObject levelPlate;
    public SpriteText levelValue;
    public GameObject prevLevelPlate;
    public SpriteText prevLevelValue;
    public GameObject messageOverlay;
    public SpriteText messageText;
    public Transform messageMiddleAnchor;
    public Transform messageUpperAnchor;
    public GameObject timerPlate;
    public SpriteText timerValue;
    public GameObject timerClockIcon;
    public GameObject timerUnavailableIcon;
    public ButtonProcessor debugButton;
    public GameObject unlockMessage;
    public SpriteText unlockPartyLevelText;

    /// <summary>
    /// Created in SetHero. SetScrollList, Flash and UpdateOwnStatus dereference it without a check,
    /// so they fail with NullReferenceException before SetHero has run.
    /// </summary>
    private HeroFullPortrait _heroPortrait = null;
    private HeroesGridItem _heroItem = null;

    /// <summary>
    /// The current action for each button and for the portrait. The buttons' fixed subscriptions
    /// invoke these fields, and UpdateOwnStatus reassigns them per scenario.
    /// </summary>
    private Action leftButtonHandler;
    private Action rightButtonHandler;
    private Action middleButtonHandler;
    private Action clickPortraitHandler;

    /// <summary>
    /// Button title texts, cached in SetHero so each scenario can relabel its buttons.
    /// </summary>
    private SpriteText leftButtonText;
    private SpriteText rightButtonText;
    private SpriteText middleButtonText;

    /// <summary>
    /// One layout per card state; UpdateOwnStatus chooses exactly one per call, and BLOCKED is used
    /// for a card without a heroRef.
    /// </summary>
    private enum DisplayScenario
    {
        HIREABLE_ONLY,
        OWNED_ONLY,
        OWNED_AND_UNSPENT,
        TRAINING_PENDING,
        TRAINING_IN_PROGRESS,
        TRAINING_COMPLETE,
        BLOCKED,
        LOCKED_BY_LEVEL
    };

    /// <summary>
    /// Allowed once per cell: a second call throws, and without that guard the += subscriptions
    /// below would be added again.
    /// </summary>
    public void SetHero(HeroesGridItem heroItem)
    {
        if (_heroItem != null) {
            throw new Exception("Hero can be setted-up only once.");
        }

        var heroUIprefab = AssetBundlesUtils.CheckLoadAndInstantiatePrefab(App.uiPath
            + "HeroesPortraits/HeroFull");
        if (_heroPortrait != null)
        {
            // picture should have been cached previously
            Destroy(_heroPortrait.gameObject);
        }

        _heroItem = heroItem;

        // The portrait sits at this card's local origin and starts unselected; UpdateOwnStatus
        // later sets selected from party assignment.
        heroUIprefab.transform.parent = transform;
        heroUIprefab.transform.localPosition = Vector3.zero;
        _heroPortrait = heroUIprefab.GetComponent<HeroFullPortrait>();
        _heroPortrait.SetContent(heroItem.heroRef);
        _heroPortrait.selected = false;

        // The lambdas read the handler fields at tap time, so later reassignment takes effect
        // without re-subscribing.
        leftButton.OnButtonPressed += () => LangUtils.InvokeEvent(leftButtonHandler);
        rightButton.OnButtonPressed += () => LangUtils.InvokeEvent(rightButtonHandler);
        middleButton.OnButtonPressed += () => LangUtils.InvokeEvent(middleButtonHandler);

        leftButtonText = leftButton.title;
        rightButtonText = rightButton.title;
        middleButtonText = middleButton.title;

        leftButton.size = rightButton.size = middleButton.size = CustomButton.Size.small;

        debugButton.gameObject.SetVisible(false);

        _heroPortrait.GetComponent<ButtonProcessor>().OnButtonPressed += () => LangUtils.InvokeEvent(clickPortraitHandler);

        // Draws the first state from the item's flags right away.
        UpdateOwnStatus();
    }

    /// <summary>
    /// Returns Vector2.zero until SetHero has created the portrait.
    /// </summary>
    public Vector2 GetSize()
    {
        if (_heroPortrait != null)
        {
            return _heroPortrait.GetComponent<ButtonProcessor>().size;
        }

        return Vector2.zero;
    }

    /// <summary>
    /// Registers the portrait and the three buttons with the scroll list; SetHero must have run
    /// first.
    /// </summary>
    public void SetScrollList(IUIObject scrollList)
    {
        _heroPortrait.GetComponent<ButtonProcessor>().SetScrollList(scrollList);
        leftButton.GetComponent<ButtonProcessor>().SetScrollList(scrollList);
        rightButton.GetComponent<ButtonProcessor>().SetScrollList(scrollList);
        middleButton.GetComponent<ButtonProcessor>().SetScrollList(scrollList);
    }

    public void Flash()
    {
        _heroPortrait.Flash();
    }

    /*
     * Portret section
     */
    public void UpdateOwnStatus()
    {
        // hasLevelUp is also true while training, and isTraining and
        // isTrainingCompleteOrInProgress test the same flag.
        var flags = _heroItem.state;
        var assigned = flags.Has(HeroesGridItem.State.ASSIGNED_TO_PARTY);
        var hasLevelUp = flags.Has(HeroesGridItem.State.HAS_UNSPENT_SKILLS)
            || flags.Has(HeroesGridItem.State.TRAINING_FLOW_IN_PROGRESS);
        var isTraining = flags.Has(HeroesGridItem.State.TRAINING_FLOW_IN_PROGRESS);
        var isOwnedByPlayer = flags.Has(HeroesGridItem.State.OWNED_BY_PLAYER);
        var isTrainingCompleteOrInProgress = flags.Has(HeroesGridItem.State.TRAINING_FLOW_IN_PROGRESS);

        int hero_level = 0;
        int prev_level = 0;

        // While a hero trains, the main plate shows the target level and the previous-level plate
        // the current one. For example, a level 4 hero in training shows 5 and 4.
        if (isOwnedByPlayer)
        {
            hero_level = isTraining
                ? _heroItem.hero.level + 1 // get next potential level for training hero
                : _heroItem.hero.level; // or actual for other covered by this condition
        }

        if (isTrainingCompleteOrInProgress)
        {
            prev_level = _heroItem.hero.level;
        }

        _heroPortrait.selected = assigned;
        messageOverlay.SetVisible(hasLevelUp);
        levelPlate.SetVisible(isOwnedByPlayer);
        prevLevelPlate.SetVisible(isTrainingCompleteOrInProgress);

        if (isOwnedByPlayer)
        {
            levelValue.Text = hero_level.ToString();
        }

        if (isTrainingCompleteOrInProgress)
        {
            prevLevelValue.Text = prev_level.ToString();
        }

        // The message goes to the middle anchor by default; only TRAINING_IN_PROGRESS moves it to
        // the upper anchor.
        messageText.transform.position = messageMiddleAnchor.position;

        // hide all state dependent buttons for reinitialization
        leftButton.gameObject.SetVisible(false);
        rightButton.gameObject.SetVisible(false);
        middleButton.gameObject.SetVisible(false);
        rightButton.blinking = false;

        // The price plate, unlock message, ribbon and timer are hidden here too, so each scenario
        // only has to show what it uses. The currency icons are not reset.
        pricePlate.SetVisible(false);

        unlockMessage.SetVisible(false);
        int unlockLevel = 0;
        // hide ribbon
        ribbon.gameObject.SetVisible(false);

        // hide timer
        timerPlate.SetVisible(false);

        // These defaults hold for every scenario: a portrait tap is a non-context click and all
        // buttons are green. Scenarios override them as needed.
        clickPortraitHandler = Handle_NonContextPortraitClick;

        leftButton.colour = CustomButton.Colour.GREEN;
        rightButton.colour = CustomButton.Colour.GREEN;
        middleButton.colour = CustomButton.Colour.GREEN;
        DisplayScenario scenario;
        // Precedence is: not owned (locked or hireable), then owned with unspent points and not
        // training, then training by trainingState, else plain owned.
        if (!flags.Has(HeroesGridItem.State.OWNED_BY_PLAYER))
        {
            // Check to see if there is a level that is unlocked to see if the hero is locked by level
            foreach (HeroPackRef heroPackRef in Reference.GetList<HeroPackRef>())
            {
                // Only COMMON packs for this hero count. If several are above the party level, the
                // last one in the list sets unlockLevel.
                if (_heroItem != null && _heroItem.heroRef != null && heroPackRef.heroRef == _heroItem.heroRef.id && heroPackRef.rarity == HeroPackRef.PackRarity.COMMON)
                {
                    // For example, unlockLevel 10 at party level 7 locks the card, which then
                    // shows the unlock level 10. At party level 12 unlockLevel stays 0 and the
                    // hero is hireable.
                    if (heroPackRef.unlockLevel > App.Instance().coreCtx.partyLevel)
                    {
                        unlockLevel = heroPackRef.unlockLevel;
                    }
                }
            }
            if (unlockLevel > 0)
            {
                scenario = DisplayScenario.LOCKED_BY_LEVEL;
            }
            else
            {
                scenario = DisplayScenario.HIREABLE_ONLY;
            }
        }
        else if (flags.Has(HeroesGridItem.State.HAS_UNSPENT_SKILLS) && !flags.Has(HeroesGridItem.State.TRAINING_FLOW_IN_PROGRESS))
        {
            scenario = DisplayScenario.OWNED_AND_UNSPENT;
        }
        else if (flags.Has(HeroesGridItem.State.TRAINING_FLOW_IN_PROGRESS))
        {
            // Within the training flow, TRAIN_PENDING offers Train, and TRAIN_IN_PROGRESS and
            // TRAIN_UNAVAILABLE share the in-progress layout. Any other training state is shown as
            // complete.
            if (_heroItem.trainingState == HeroesGridItem.TrainingState.TRAIN_PENDING)
            {
                scenario = DisplayScenario.TRAINING_PENDING;
            }
            else if (_heroItem.trainingState == HeroesGridItem.TrainingState.TRAIN_IN_PROGRESS ||
                     _heroItem.trainingState == HeroesGridItem.TrainingState.TRAIN_UNAVAILABLE)
            {
                scenario = DisplayScenario.TRAINING_IN_PROGRESS;
            }
            else
            {
                scenario = DisplayScenario.TRAINING_COMPLETE;
            }
        }
        else
        {
            scenario = DisplayScenario.OWNED_ONLY;
        }

        // Checked after selection, so a card without a heroRef always ends BLOCKED and no scenario
        // code reads the missing heroRef.
        if (_heroItem.heroRef == null)
        {
            scenario = DisplayScenario.BLOCKED; // debug grid cell, no expectaions
        }

        switch (scenario)
        {
            case DisplayScenario.HIREABLE_ONLY:

                rightButton.gameObject.SetVisible(true);
                rightButton.colour = CustomButton.Colour.GREEN;
                rightButton.blinking = true;
                rightButtonText.Text = Zenmetor.Localization.Strings.GetString("Hire");
                rightButtonHandler = Handle_HireAttempt;

                // The price and currency come from the shop config item for the preferred pack,
                // not from the pack ref.
                HeroPackShopItem packItem = CheapestPack(_heroItem.heroRef);

                pricePlate.SetVisible(true);
                priceText.Text = packItem.price.ToString();
                // Only "soft" and "hard" are handled; any other currency leaves both icons as they
                // were.
                switch(packItem.currency)
                {
                    case "soft":
                        scIcon.SetVisible(true);
                        hcIcon.SetVisible(false);
                        break;
                    case "hard":
                        hcIcon.SetVisible(true);
                        scIcon.SetVisible(false);
                        break;
                }

                // The ribbon appears only when the hero ref has ribbon text.
                if (_heroItem.heroRef.ribbonText != string.Empty)
                {
                    ribbon.gameObject.SetVisible(true);
                    ribbon.Color = _heroItem.heroRef.colourRibbon;
                    ribbonText.Text = _heroItem.heroRef.ribbonText;
                }

                // Tapping the portrait also hires.
                clickPortraitHandler = Handle_HireAttempt;
                break;
            case DisplayScenario.OWNED_ONLY:
                middleButton.gameObject.SetVisible(true);

                // An assigned hero gets a black Dismiss button, any other hero a sea-coloured
                // Assign button. The left button makes the same choice in the next two scenarios.
                if (flags.Has(HeroesGridItem.State.ASSIGNED_TO_PARTY))
                {
                    middleButtonText.Text =  Zenmetor.Localization.Strings.GetString("Dismiss");
                    middleButtonHandler = Handle_DismissAttempt;
                    middleButton.colour = CustomButton.Colour.BLACK;
                    middleButton.size = CustomButton.Size.small;
                } else
                {
                    middleButtonText.Text = Zenmetor.Localization.Strings.GetString("Assign");
                    middleButtonHandler = Handle_AssignAttempt;
                    middleButton.colour = CustomButton.Colour.SEA;
                    middleButton.size = CustomButton.Size.small;
                }

                clickPortraitHandler = Handle_NonContextPortraitClick;
                break;
            case DisplayScenario.OWNED_AND_UNSPENT:
                // The right button and a portrait tap both open skill spending, and the left
                // button toggles party assignment.
                messageText.Text = Zenmetor.Localization.Strings.GetString("Spend Skill Points!");

                rightButton.gameObject.SetVisible(true);
                rightButtonText.Text = Zenmetor.Localization.Strings.GetString("Spend");
                rightButtonHandler = Handle_SpendAttempt;

                leftButton.gameObject.SetVisible(true);
                if (flags.Has(HeroesGridItem.State.ASSIGNED_TO_PARTY))
                {
                    leftButtonText.Text =  Zenmetor.Localization.Strings.GetString("Dismiss");
                    leftButtonHandler = Handle_DismissAttempt;
                    leftButton.colour = CustomButton.Colour.BLACK;
                } else
                {
                    leftButtonText.Text = Zenmetor.Localization.Strings.GetString("Assign");
                    leftButtonHandler = Handle_AssignAttempt;
                    leftButton.colour = CustomButton.Colour.SEA;
                }

                clickPortraitHandler = Handle_SpendAttempt;
                break;
            case DisplayScenario.TRAINING_PENDING:
                // Training can be started from the right button or from the portrait.
                messageText.Text = Zenmetor.Localization.Strings.GetString("Train Your Hero!");

                rightButton.gameObject.SetVisible(true);
                rightButtonText.Text = Zenmetor.Localization.Strings.GetString("Train");
                rightButtonHandler = Handle_TrainAttempt;

                leftButton.gameObject.SetVisible(true);
                if (flags.Has(HeroesGridItem.State.ASSIGNED_TO_PARTY))
                {
                    leftButtonText.Text =  Zenmetor.Localization.Strings.GetString("Dismiss");
                    leftButtonHandler = Handle_DismissAttempt;
                    leftButton.colour = CustomButton.Colour.BLACK;
                } else
                {
                    leftButtonText.Text = Zenmetor.Localization.Strings.GetString("Assign");
                    leftButtonHandler = Handle_AssignAttempt;
                    leftButton.colour = CustomButton.Colour.SEA;
                }

                prevLevelPlate.SetVisible(true);
                prevLevelValue.Text = prev_level.ToString();

                clickPortraitHandler = Handle_TrainAttempt;
                break;
            case DisplayScenario.TRAINING_IN_PROGRESS:
                messageText.Text = Zenmetor.Localization.Strings.GetString("Hero is Training!");

                messageText.transform.position = messageUpperAnchor.position;

                middleButton.gameObject.SetVisible(true);
                middleButtonText.Text = Zenmetor.Localization.Strings.GetString("Speed Up");
                middleButtonHandler = Handle_SpeedUpAttempt;

                prevLevelPlate.SetVisible(true);
                prevLevelValue.Text = prev_level.ToString();

                timerPlate.SetVisible(true);
                // With TRAIN_IN_PROGRESS the clock icon and the countdown show. Otherwise the
                // unavailable icon, which Update spins, shows with the unavailable-time text.
                if (_heroItem.trainingState == HeroesGridItem.TrainingState.TRAIN_IN_PROGRESS)
                {
                    timerUnavailableIcon.SetVisible(false);
                    timerClockIcon.SetVisible(true);
                    UpdateTrainingTimer();
                }else
                {
                    timerUnavailableIcon.SetVisible(true);
                    timerClockIcon.SetVisible(false);
                    timerValue.Text = GlobalTimers.GetStringForUnavailableTime();
                }

                clickPortraitHandler = Handle_SpeedUpAttempt;
                break;
            case DisplayScenario.TRAINING_COMPLETE:
                messageText.Text = Zenmetor.Localization.Strings.GetString("Training Complete!");

                prevLevelPlate.SetVisible(true);
                prevLevelValue.Text = prev_level.ToString();

                // This state has no buttons and no portrait action; HeroesGrid opens level-up
                // dialogs from its own Update, not from this card.
                clickPortraitHandler = null;
                break;
            // The reset above already hid all buttons, and the portrait keeps the default
            // non-context click handler.
            case DisplayScenario.BLOCKED:
                rightButton.gameObject.SetVisible(false);
                leftButton.gameObject.SetVisible(false);
                middleButton.gameObject.SetVisible(false);
                break;
            // Hiring is laid out as in HIREABLE_ONLY, plus the unlock message; the ribbon is not
            // shown here.
            case DisplayScenario.LOCKED_BY_LEVEL:
                rightButton.gameObject.SetVisible(true);
                rightButton.colour = CustomButton.Colour.GREEN;
                rightButtonText.Text = Zenmetor.Localization.Strings.GetString("Hire");
                rightButton.blinking = true;
                rightButtonHandler = Handle_HireAttempt;

                HeroPackShopItem lockedHeroPackItem = CheapestPack(_heroItem.heroRef);
                pricePlate.SetVisible(true);
                priceText.Text = lockedHeroPackItem.price.ToString();
                switch(lockedHeroPackItem.currency)
                {
                    case "soft":
                        scIcon.SetVisible(true);
                        hcIcon.SetVisible(false);
                        break;
                    case "hard":
                        hcIcon.SetVisible(true);
                        scIcon.SetVisible(false);
                        break;
                }

                clickPortraitHandler = Handle_HireAttempt;
                unlockMessage.SetVisible(true);

                // Shows the localized prefix, a space and the unlock level, so level 10 appends "
                // 10" to the prefix.
                unlockPartyLevelText.Text = Zenmetor.Localization.Strings.GetString("at Party Level") + " " + unlockLevel.ToString();
                break;
        }
    }

    /// <summary>
    /// Prefers soft-currency packs. The first matching ref is the starting choice; a cheaper ref in
    /// the same currency replaces it, and a soft ref replaces a non-soft one. For example, hard 50,
    /// soft 2000 and soft 1500 in that order end on soft 1500. Once soft is chosen, a cheaper hard
    /// pack never replaces it.
    /// </summary>
    private HeroPackShopItem CheapestPack(ClassHeroRef heroRef)
    {
        // find lowest price among hero-relateds packs via soft-currency first
        HeroPackRef name = null;
        foreach (HeroPackRef packRef in Reference.GetList<HeroPackRef>())
        {
            if (packRef.heroRef == heroRef.id)
            {
                if (name == null)
                {
                    name = packRef;
                } else if (name.currency == packRef.currency && name.price > packRef.price)
                {
                    name = packRef;
                } else if (packRef.currency == "soft" && name.currency != packRef.currency)
                {
                    name = packRef;
                }
            }
        }

        // The chosen ref is matched by id against the items of shop config group index 5, and null
        // is returned when none matches.
        ShopConfigGroup heroesGroup = App.Instance().uiCtx.shopConfig.groups[5];

        // coz shop config contains data replicate with non-default currency
        foreach (ShopConfigGroup.Reference r in heroesGroup.itemRefs)
        {
            HeroPackShopItem packConfigItem = r.item as HeroPackShopItem;

            if (packConfigItem.id == name.id)
                return packConfigItem;
        }

        return null;
    }

    /// <summary>
    /// Each handler raises its event with the bound item; UpdateOwnStatus assigns them to the
    /// button and portrait fields.
    /// </summary>
    private void Handle_HireAttempt()
    {
        LangUtils.InvokeEvent(OnHeroHireAttempt, _heroItem);
    }

    private void Handle_NonContextPortraitClick()
    {
        LangUtils.InvokeEvent(OnHeroNonContextPortraitClick, _heroItem);
    }

    private void Handle_SpendAttempt()
    {
        LangUtils.InvokeEvent(OnHeroSpendPointsClick, _heroItem);
    }

    private void Handle_AssignAttempt()
    {
        LangUtils.InvokeEvent(OnHeroAssignAttempt, _heroItem);
    }

    private void Handle_DismissAttempt()
    {
        LangUtils.InvokeEvent(OnHeroDismissAttempt, _heroItem);
    }

    private void Handle_TrainAttempt()
    {
        LangUtils.InvokeEvent(OnHeroTrainAttempt, _heroItem);
    }

    private void Handle_SpeedUpAttempt()
    {
        LangUtils.InvokeEvent(OnHeroTrainSpeedUpAttempt, _heroItem);
    }

    /// <summary>
    /// Formats the calculator's remaining time as days, hours, minutes and seconds into the timer
    /// text.
    /// </summary>
    public void UpdateTrainingTimer()
    {
        timerValue.Text = GlobalTimers.GetStringByTimeSpan(_heroItem.trainingStateCalculator.timeLeft, GlobalTimers.TimeFormat.DD_HH_MM_SS);
    }

    /// <summary>
    /// While visible, the unavailable-time icon turns 50 degrees per second about its forward axis.
    /// Scaling by Time.deltaTime keeps the speed independent of frame rate.
    /// </summary>
    public void Update()
    {
        if (timerUnavailableIcon.GetVisible()) {
            timerUnavailableIcon.transform.Rotate(Vector3.forward, Time.deltaTime * 50f);
        }
    }
}
