/*
 * Fills one shop card for a hero pack and raises heroBought when its Buy button is pressed and the
 * purchase dialog allows it. Awake maps rarities to title objects and creates the button.
 * SetPackRef then reads the shop item and builds a temporary hero at the pack's level to compute
 * the displayed stats, and it shows the price, currency, title and lock state. The _price set
 * there is what BuyButtonPressed reports.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Zenmetor.Localization;



public class HeroPack : MonoBehaviour
{
    public Transform portraitOffset;
    public Transform levelUpOffset;

    public SpriteText statsText;
    public SpriteText descriptionText;
    public SpriteText levelText;

    public Transform HCTransform;
    public Transform SCTransform;

    public SpriteText priceText;

    public Transform buyButtonPlaceholder;

    public List<GameObject> titleTransform = new List<GameObject>();

    public GameObject lockPlate;
    public SpriteText lockLevelText;

    int _price;

    CustomButton _buyButton;

    Dictionary<HeroPackRef.PackRarity, GameObject>
        _titleTransform = new Dictionary<HeroPackRef.PackRarity, GameObject>();

    public HeroPackRef packRef;
    public HeroPackShopItem shopItemRef;

    public event System.Action<HeroPackRef, HeroPackShopItem, int> heroBought;

    public ButtonProcessor buyButton { get { return _buyButton.button; } }

    void Awake()
    {
        // titleTransform must hold at least three objects, in COMMON, UNCOMMON, RARE order.
        _titleTransform[HeroPackRef.PackRarity.COMMON] = titleTransform[0];
        _titleTransform[HeroPackRef.PackRarity.UNCOMMON] = titleTransform[1];
        _titleTransform[HeroPackRef.PackRarity.RARE] = titleTransform[2];

        levelUpOffset.localScale = Vector3.zero;

        _buyButton = CustomButton.CreateButton(CustomButton.Size.small, CustomButton.Colour.GREEN, Strings.GetString("Buy"), "buy");
        _buyButton.transform.parent = buyButtonPlaceholder;
        _buyButton.transform.localPosition = Vector3.zero;


        _buyButton.OnButtonPressed += BuyButtonPressed;


    }

    void OnDestroy()
    {
      
    }

    public void SetPackRef(HeroPackRef packRef, CoreContext core)
    {
        // The shop item is found in the "hero_packs" group under the pack id plus "_ref". It is
        // stored before the hero check, so when the hero reference isn't found only shopItemRef is
        // updated.
        var g = core.app.uiCtx.shopConfig.FindGroup("hero_packs").FindReference(packRef.id + "_ref");

        shopItemRef = g.item as HeroPackShopItem;

        var newHero = Reference.Find<ClassHeroRef>(packRef.heroRef);
        if (newHero == null)
            return;

        var level = core.GetLevelForPack(packRef);
        // Used only to compute stats; this hero is not added anywhere.
        var hero = new Hero();
            hero.refId = packRef.heroRef;
            hero.level = level;




        var items = ActorViewHelper.GetDefaultItemsForPack(packRef, null, core);
        
        this.packRef = packRef;



        var portraitObject = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "HeroesPortraits/HeroPortrait");
        portraitObject.transform.parent = portraitOffset;
        portraitObject.transform.localPosition = Vector3.zero;


        var portrait = portraitObject.GetComponent<HeroPortraitStd>();
        portrait.selected = false;
        portrait.SetContent(Reference.Find<ClassHeroRef>(packRef.heroRef));



        // Stats use the pack's default items and the party level as if this hero had joined, and
        // are then floored, so an hp of 123.7 shows as 123. The text order is defence, damage, hp.
        // The character before damage differs between WHITE and MAGIC, and any other damage type
        // leaves statsText unchanged.
        var heroState = new HeroState(hero, items, core.GetPartyLevelWithExtraHero(hero), core);
        var hp = Mathf.Floor(heroState.hp);
        var dmg = Mathf.Floor(heroState.damage);
        var def = Mathf.Floor(heroState.defence);
        if (heroState.damageType == DamageType.WHITE)
        {
            statsText.Text = "}" + def + " {" + dmg + " ~" + hp;
        }
        else if (heroState.damageType == DamageType.MAGIC)
        {
            statsText.Text = "}" + def + " |" + dmg + " ~" + hp;
        }

            



        descriptionText.Text = packRef.description;



        levelText.Text = level.ToString();

        // Only the exact string "hard" shows the HC marker, and any other currency shows SC.
        // Markers are hidden with zero scale.
        if (shopItemRef.currency == "hard")
        {
            HCTransform.localScale = Vector3.one;
            SCTransform.localScale = Vector3.zero;
        }
        else
        {
            HCTransform.localScale = Vector3.zero;
            SCTransform.localScale = Vector3.one;
        }

        _price = core.GetPriceForPack(shopItemRef, packRef);

        priceText.Text = _price.ToString();



        // Only the title matching the pack's rarity is shown. COMMON always reads level 1, while
        // the others show the pack's level.
        foreach (var v in _titleTransform)
        {
            if (v.Key == packRef.rarity)
            {
                UnityUtils.SetVisible(v.Value, true);
                var t = v.Value.GetComponentInChildren<SpriteText>();

                switch (v.Key)
                {
                    case HeroPackRef.PackRarity.COMMON:
                        t.Text = Strings.GetString("LEVEL 1 HERO");
                        break;
                    case HeroPackRef.PackRarity.UNCOMMON:
                        t.Text = Strings.GetStringFormat("LEVEL {0} ELITE", level);
                        break;
                    case HeroPackRef.PackRarity.RARE:
                        t.Text = Strings.GetStringFormat("LEVEL {0} EPIC", level);
                        break;
                }
            }
            else
            {
                UnityUtils.SetVisible(v.Value, false);
            }

        }

        // Example: party level 4 with unlockLevel 6 shows the plate with "at Party Level 6"; at
        // level 6 the plate is hidden.
        UnityUtils.SetVisible(lockPlate, (core.partyLevel < packRef.unlockLevel));

        if (core.partyLevel < packRef.unlockLevel)
            lockLevelText.Text = Strings.GetString("at Party Level") + " " + packRef.unlockLevel.ToString();
    }

    void BuyButtonPressed()
    {


        var app = App.Instance();

        // A false result ends the purchase without raising the event. The price passed is the one
        // from the last SetPackRef.
        if (!StandardDialog.CanBuyDialog(app, shopItemRef.currency == "hard", _price, shopItemRef.id))
            return;

        SoundManager.PlaySound("BuyHero");


        LangUtils.InvokeEvent(heroBought, packRef, shopItemRef, _price);
    }

   

    
}
