/*
 * Builds the Packs screen for one hero. It creates a HeroPack card for each rarity the hero has,
 * highest first, lines the cards up with packsAlligner, and forwards each card's heroBought as
 * NewHeroBought. It then fills the ability and hero text and places a Hero3DView over the big
 * portrait. During the tutorial the COMMON card's Buy button is highlighted, and it is highlighted
 * again each time the IAP dialog closes.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Zenmetor.Localization;

public class HeroPackContainer : MonoBehaviour
{
    private const bool DEFINE_UseMulitpleBuyApproach = false;

    public UISpritesAlligner packsAlligner;
    public PackedSprite specialButton;

    public SimpleSprite abilitySprite;
    public SpriteText abilityName;
    public SpriteText abilityDescription;

    public SpriteText heroName;
    public SpriteText heroDescription;

    public SimpleSprite heroPortraitBig;

    Hero3DView hero3DView;

    HeroPack tutorialPack = null;


    List<HeroPack> allPacks = new List<HeroPack>();

    private App _app;


    public event System.Action<HeroPackRef, HeroPackShopItem, int> NewHeroBought;

    void Awake()
    {
        IAPDIalog.GetInstance().DialogClosed += Handle_IAPDialogClosed;
    }

    public void SetHeroRefID(App app, string heroRefID)
    {
        _app = app;

        packsAlligner.Reset();

        var list = Reference.GetList<HeroPackRef>();
        // Keeps one pack per rarity; if several match, the last in the reference list wins.
        var packs = new Dictionary<HeroPackRef.PackRarity, HeroPackRef>();

        foreach (var v in list)
        {
            if (v.heroRef == heroRefID)
                packs[v.rarity] = v;
        }

        tutorialPack = null;
        allPacks = new List<HeroPack>();

        // Counts the rarity enum down from RARE to 0, so allPacks runs from the highest rarity
        // present to the lowest.
        for (var i = HeroPackRef.PackRarity.RARE; i >= 0; i--)
        {
            if (packs.ContainsKey(i))
            {
                var packObject = AssetBundlesUtils.LoadAndInstantiatePrefab(
                                                                  App.uiPath + "HeroPack");
                var pack = packObject.GetComponent<HeroPack>();
                pack.SetPackRef(packs[i], _app.coreCtx);
                pack.heroBought += HeroBought;

                packsAlligner.AddSprite(packObject.GetComponent<PackedSprite>());

                // Only the COMMON card becomes the tutorial pack, and only while the core context
                // is in tutorial.
                if (_app.coreCtx.isTutorial && i == HeroPackRef.PackRarity.COMMON)
                    tutorialPack = pack;

                allPacks.Add(pack);
            }
        }

        if (tutorialPack != null)
            EnterTutorialState();


        // the special composition part
        var ability = Reference.Find<ClassHeroRef>(heroRefID);
        // Takes the first pack, which is the highest rarity this hero has.
        var major = allPacks[0].packRef;

        if (ability == null)
            return;

        var abilityRef = Reference.Find<AbilityHeroRef>(major.specialAbility);
        var abilityTexture = AssetBundlesUtils.CheckLoadAndInstantiateTexture(App.uiTexturesPath + "Abilities/" + abilityRef.iconPrefabName);


        
        abilitySprite.SetTexture(abilityTexture);
        abilitySprite.SetUVs(new Rect(0,0,1,1));

        abilityName.Text = abilityRef.name;
        abilityDescription.Text = abilityRef.description;
        

        heroName.Text = ability.name;
        heroDescription.Text = ability.description;
        
        // The portrait sprite is hidden, and the 3D view, parented to it with a reset transform,
        // takes its screen rectangle.
        heroPortraitBig.renderer.enabled = false;

        hero3DView = AssetBundlesUtils.LoadAndInstantiatePrefab(
                                        App.uiPath + "Hero3DView").GetComponent<Hero3DView>();
        
        
        hero3DView.transform.parent = heroPortraitBig.transform;
        UnityUtils.ResetTransform(hero3DView.transform);

        // The 3D preview shows the lowest pack's loadout, the COMMON one when the hero has it.
        hero3DView.SetContent(_app, new Hero3DView.Profile()
        {
            screenRect = heroPortraitBig.GetComponent<SimpleSprite>(),
            heroPack = allPacks[allPacks.Count - 1].packRef,
            animations = Hero3DView.HeroAnimations.Demonstration,
            useFingerRotation = true,
            layerMask = LayerMask.NameToLayer("Hero3DView"),
        });
    }

    private void EnterTutorialState()
    {
        // The tip, the UI lock and the pointing finger all wait for the tutorial card's Buy
        // button, and one press terminates both the finger and the tip. Each call adds another
        // pair of handlers to that button.
        var profile = new ShowTipAction.Profile(_app.uiCamera);
        
        profile.title = Strings.GetString("Tutorial hire ranger title");
        profile.description = Strings.GetString("Tutorial hire ranger description");
        profile.hideOnTap = true;

        var tipAction = new ShowTipAction(_app, profile);
        tipAction.Start();

        tutorialPack.buyButton.SetUILockUntilClick();

        var fingerPrms = new ActionTutorialFinger.Params(_app.uiCamera,
                                                   tutorialPack.buyButton.transform.position);
        fingerPrms.autoHide = true;
        var finger = new ActionTutorialFinger(_app, fingerPrms);

        finger.Start();

        tutorialPack.buyButton.OnButtonPressed += finger.Terminate;
        tutorialPack.buyButton.OnButtonPressed += tipAction.Terminate;
   
    }

    void Handle_IAPDialogClosed()
    {
        if (tutorialPack != null)
            EnterTutorialState();  
    }

    /// <summary>
    /// Destroys only the 3D preview; the cards stay.
    /// </summary>
    public void Shutdown()
    {
        if (hero3DView != null)
            Destroy(hero3DView.gameObject);
    }

    void HeroBought(HeroPackRef newHero, HeroPackShopItem shopRef, int price)
    {
        LangUtils.InvokeEvent(NewHeroBought, newHero, shopRef, price);
    }

    /// <summary>
    /// Removes the Awake subscription to the IAP dialog singleton, which OnDestroy does not do.
    /// </summary>
    public void Destroy()
    {
        IAPDIalog.GetInstance().DialogClosed -= Handle_IAPDialogClosed;
    }

    void OnDestroy()
    {
        _app = null;
    }
}
