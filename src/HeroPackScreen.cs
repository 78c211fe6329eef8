/*
 * Screen named "Packs" that hosts a HeroPackContainer and turns its purchase event into a new
 * hero. PurchaseHeroPack creates the hero at the pack's level, gives it the pack's items,
 * registers it, picks a party slot and resets its skill tree. HeroBought then marks core data for
 * saving. Outside the tutorial it also refreshes the top bar and heroes list and opens the Heroes
 * screen on the new hero.
 */
using Zenmetor.Localization;

using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class HeroPackScreen : UIScreen
{
    private HeroPackContainer _heroPackContainer;

    public HeroPackScreen(UIContext context) : base(context){}

    public override void Init(Transform uiCamera)
    {
        base.Init(uiCamera);

        // The container comes from this screen's prefab, so Init must run before SetCurrentHero or
        // Shutdown use it.
        _heroPackContainer = _screenPrefab.GetComponent<HeroPackContainer>();
        _heroPackContainer.NewHeroBought += HeroBought;
    }

    public override void Destroy()
    {
        base.Destroy();
    }

    public override string Name()
    {
        return "Packs";
    }

    protected override string GetLocalizationName()
    {
        return Strings.GetString("Packs");
    }

    public override void OnBackButtonPressed()
    {
        _context.SwitchScreenTo("Heroes");
    }


    protected override string PrefabName()
    {
        return "HeroPackScreen";
    }

    protected override void SetCurrentHero(Hero hero) { }

    public override void Shutdown()
    {
        if (started)
        {
            _heroPackContainer.Shutdown();
        }
        base.Shutdown();
    }

    public void SetCurrentHero(string heroRefId)
    {
        // The hero is set only while the container's GameObject is active; otherwise the call does
        // nothing.
        if (_heroPackContainer.gameObject.active)
        {
            _heroPackContainer.SetHeroRefID(_context.app, heroRefId);
        }
    }

    public override SpriteRoot specialSprite()
    {
        return _heroPackContainer.specialButton;
    }

    private void HeroBought(HeroPackRef packRef, HeroPackShopItem shopRef, int price)
    {
        var hero = PurchaseHeroPack(packRef, shopRef, price);
        _context.app.saveFlags.Set(SaveManager.SaveType.Core);
        // In the tutorial the screen is not switched; PurchaseHeroPack has already advanced the
        // tutorial when the hero matched its config.
        if (_context.app.coreCtx.isTutorial)
            return;

        _context.UpdateTopBar();
        _context.sharedBackground.heroesButton.RefreshHeroesList();
        _context.SwitchScreenTo("Heroes", hero);
    }

    private void EquipItems(HeroPackRef _packRef, Hero newHero)
    {
        var itemScaledRefs = new List<ItemRef>();
        _packRef.itemRefs.ForEach(itemRef =>
        {
            var scaledItemRef = itemRef;

            // COMMON packs give their items as listed, while other rarities scale each item to the
            // context's itemUnlockedLevel.
            if (_packRef.rarity != HeroPackRef.PackRarity.COMMON)
                scaledItemRef = _context.app.coreCtx.GetScaledItemRef(itemRef, _context.itemUnlockedLevel);
                    
            itemScaledRefs.Add(scaledItemRef);
        });
        

        // adding items to hero
        itemScaledRefs.ForEach(itemScaledRef =>
        {
			var newItem = new Item();
			newItem.refId = itemScaledRef.id;
			newItem.ownerId = newHero.refId;
            
			// Every item is added to entities with this hero as owner, whether or not the hero can
			// equip it.
			if (newHero.CanEquipItem(itemScaledRef))
            {
				newHero.EquipItem(newItem, _context.app.coreCtx);
            }
            else 
			{
			}

			_context.app.coreCtx.entities.Add(newItem);

        });
    }

    private Hero PurchaseHeroPack(HeroPackRef _packRef, HeroPackShopItem _shopRef, int price)
    {
		var newHero = new Hero();
		newHero.refId = _packRef.heroRef;
		newHero.level = _context.app.coreCtx.GetLevelForPack(_packRef);
		
        EquipItems(_packRef, newHero);

        _context.app.coreCtx.entities.Add(newHero);
        _context.app.coreCtx.RecalculatePartyLevel();

		_context.app.socialHandler.ReportBuyHero(newHero.refId, false);
        GameAnalytics.LogFlurry_HERO_PURCHASED(newHero.refId, price, _shopRef.currency == "hard", _packRef.id);

		// Applies only when the bought hero is the one the tutorial config expects; that hero gets
		// the configured slot, and the tutorial moves to its next stage.
		if (_context.app.coreCtx.isTutorial && _context.app.coreCtx.tutorial.GetCfg().heroPurchased.refId == newHero.refId)
		{
			var tutorialSlot = _context.app.coreCtx.tutorial.GetCfg().heroPurchased.slot;
			newHero.slot = tutorialSlot;
            _context.app.coreCtx.tutorial.CompleteStage();
            _context.app.saveFlags.Set(SaveManager.SaveType.Core);
            GameAnalytics.LogFlurry_TUTORIAL_ACTION(Tutorial.TutorialEvent._5_STORE_OPTION_SELECT);
            _context.app.NextTutorialStage();
		} 
        else 
        {
            // Otherwise the first free party slot from -1 down to -4 is used, so with -1 and -2
            // taken the hero gets -3. If all four are taken, no slot is set and HERO_ADDED is not
            // logged.
            for (var i = -1; i >= -4; --i)
            {
                if (!_context.app.coreCtx.heroesInPartyDictionary.ContainsKey(i))
                {
                    newHero.slot = i;
                    GameAnalytics.LogFlurry_HERO_ADDED(newHero.refId);
                    break;
                }
            }
		}

		var skillsTree = new SkillsTreeCalculator(newHero);
		skillsTree.Reset();


        return newHero;
    }

    public override IList<string> LinkButtons()
    {
        var btns = new List<string>();

        // Links to every screen name except "Packs" itself.
        foreach (var name in screensNames)
        {
            if (name != Name())
                btns.Add(name);
        }

        return btns;
    }
}
