/*
 * Model for one cell of the heroes grid. It pairs a hero reference with the player's Hero, if
 * there is one, owns the instantiated HeroesGridCell, and keeps flag State plus a TrainingState
 * that the cell reads during UpdateOwnStatus. UpdateState recomputes everything from the context.
 * UpdateTimeDependenceState is the lighter path for training states driven by timers, and it falls
 * back to UpdateState when the calculator's state changes.
 */
using System;
using UnityEngine;
using Zenmetor.Localization;

public class HeroesGridItem
{
    /// <summary>
    /// Flags combine: an owned party hero with spare points is 1 | 2 | 8 = 11.
    /// </summary>
    [Flags]
    public enum State
    {
        OWNED_BY_PLAYER = 1,
        ASSIGNED_TO_PARTY = 2,
        TRAINING_FLOW_IN_PROGRESS = 4,
        HAS_UNSPENT_SKILLS = 8
    }

    public enum TrainingState
    {
        TRAIN_PENDING,
        TRAIN_IN_PROGRESS,
        TRAIN_UNAVAILABLE,
        TRAIN_COMPLETE
    }

    public struct Profile
    {
        public CoreContext ctx;
        public ClassHeroRef heroRef;
        public UIScrollList grid;
        public Transform parent;
        public IShopConfigProvider shopConfig;
    }

    public CoreContext ctx;
    public ClassHeroRef heroRef;
    public Hero hero;
    public TrainingState trainingState;
    public HeroTrainingState trainingStateCalculator;
    public float shopIndex;
    public HeroesGridCell gui;
    public int columnIndexInScrollist;
    public string portrait;
    public FlagsWrapper<State> state = new FlagsWrapper<State>();

    public HeroesGridItem(Profile pfl)
    {
        ctx = pfl.ctx;
        heroRef = pfl.heroRef;

        if (heroRef != null)
        {
            hero = Hero.GetHeroById(pfl.ctx, pfl.heroRef.id);
            // The hero's shop order, looked up as the reference id plus "_ref" in the "heroes"
            // group, is cut to an int before being stored as a float.
            shopIndex = (int)pfl.shopConfig.shopConfig.FindGroup("heroes").FindReference(heroRef.id + "_ref").order.Value;
            portrait = heroRef.texturePortrait;
        }
        else
        {
            // No reference gives an empty cell with the "Empty" portrait and no hero.
            portrait = "Empty";
        }

        // The cell is built last, after heroRef, hero and portrait are set, because SetHero hands
        // it this item.
        gui = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "HeroesGridCell").GetComponent<HeroesGridCell>();
        gui.gameObject.layer = UIContext.UI_LAYER_ID;
        gui.transform.parent = pfl.parent;
        gui.SetHero(this);
        gui.SetScrollList(pfl.grid);
    }

    public void UpdateState()
    {
        // The hero is fetched again on every call, and the training calculator is created once, on
        // the first call that finds a hero.
        hero = Hero.GetHeroById(ctx, heroRef.id);
        if (hero != null && trainingStateCalculator == null)
        {
            trainingStateCalculator = new HeroTrainingState(hero, ctx.app);
        }
        state.Set(State.OWNED_BY_PLAYER, (hero != null && ctx.heroes.Contains(hero)));
        state.Set(State.ASSIGNED_TO_PARTY, (hero != null && ctx.heroesInParty.Contains(hero)));
        state.Set(State.TRAINING_FLOW_IN_PROGRESS, false);
        state.Set(State.HAS_UNSPENT_SKILLS, (hero != null && new SkillsTreeCalculator(hero).GetCurAvailablePoints(ctx) > 0));

        // The training flow counts as in progress whenever the calculator reports any state other
        // than UNDEFINED.
        state.Set(State.TRAINING_FLOW_IN_PROGRESS, (trainingStateCalculator != null && trainingStateCalculator.GetState() != HeroTrainingState.State.UNDEFINED));
        if (state.Has(State.TRAINING_FLOW_IN_PROGRESS))
        {
            switch (trainingStateCalculator.GetState())
            {
                case HeroTrainingState.State.NEED_TRAINING:
                    trainingState = TrainingState.TRAIN_PENDING;
                    break;
                case HeroTrainingState.State.TRAINING:
                    trainingState = TrainingState.TRAIN_IN_PROGRESS;
                    break;
                case HeroTrainingState.State.TRAINING_COMPLETE:
                    trainingState = TrainingState.TRAIN_COMPLETE;
                    break;
                case HeroTrainingState.State.UNAVAILABLE:
                    trainingState = TrainingState.TRAIN_UNAVAILABLE;
                    break;
                default:
                    // Any calculator state without a mapping here throws.
                    throw new Exception("Handling of " + trainingStateCalculator.GetState() + " is not yet implemented in HeroesGridItem screen.");
            }

            // States driven by timers are checked against the clock right away.
            if (trainingState == TrainingState.TRAIN_IN_PROGRESS || trainingState == TrainingState.TRAIN_UNAVAILABLE)
            {
                UpdateTimeDependenceState();
            }
        }
        gui.UpdateOwnStatus();
    }

    public void UpdateTimeDependenceState()
    {
        if (state.Has(State.TRAINING_FLOW_IN_PROGRESS))
        {
            if (trainingState == TrainingState.TRAIN_IN_PROGRESS || trainingState == TrainingState.TRAIN_UNAVAILABLE)
            {
                HeroTrainingState.State prevTimeDependenceState = trainingStateCalculator.GetState();
                trainingStateCalculator.Update();
                HeroTrainingState.State newTimeDependenceState = trainingStateCalculator.GetState();

                // Those states have a dependence on time. It could be possible that state has changed since last time due to time progression.
                if (prevTimeDependenceState != newTimeDependenceState)
                {
                    // Recomputes all flags for the new state; this can re-enter this method, and
                    // the nesting stops on the first pass where the state is unchanged.
                    UpdateState();
                }

                if (trainingState == TrainingState.TRAIN_IN_PROGRESS)
                {
                    // Only a running training needs its timer redrawn.
                    gui.UpdateTrainingTimer();
                }
            }
        }
    }

}
