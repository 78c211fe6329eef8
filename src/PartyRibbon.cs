/*
 * Shows the four party slots as portraits and tracks which slot is selected. Hero slots -1 to -4
 * map to portrait indices 0 to 3 through -(x + 1), which is its own inverse. UpdateContent fills
 * the slots from the party list, the selection helpers highlight one portrait, and a tapped
 * portrait raises OnHeroSlotSelectedByUser with its hero slot.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class PartyRibbon : MonoBehaviour
{
    public event Action<int> OnHeroSlotSelectedByUser;
    public UISpritesAlligner portraitsAlligner;
    public float portraitScale = 1.0f;

    /// <summary>
    /// Holds a hero slot, not a portrait index; it starts at 0, which matches no portrait, so
    /// nothing is selected until a slot is chosen.
    /// </summary>
    public int currentHeroSlot { get; private set; }

    private Dictionary<int, HeroPortraitStd> _portraits = new Dictionary<int, HeroPortraitStd>();
    private Dictionary<int, Hero> _heroesInSlots = new Dictionary<int, Hero>();

    public void Awake()
    {
        for (int i = 0; i < 4; i++)
        {
            GameObject portraitGO = AssetBundlesUtils.CheckLoadAndInstantiatePrefab(App.uiPath + "HeroesPortraits/HeroPortrait");
            // portraitScale must be set before Awake runs, since it is applied only here.
            portraitGO.transform.localScale = new Vector3(this.portraitScale, this.portraitScale, 1);

            HeroPortraitStd portrait = portraitGO.GetComponent<HeroPortraitStd>();
            _portraits[i] = portrait;
            portraitsAlligner.AddSprite(portraitGO.GetComponent<SpriteRoot>());

            portrait.PortraitWithSlotPressed += Handle_ItemTapped;
        }
    }

    public void SetSlotContent(int heroSlot, Hero hero)
    {
        _heroesInSlots[heroSlot] = hero;

        _portraits[(int)Hero2Item(heroSlot)].SetContent(hero == null ? null : Reference.Find<ClassHeroRef>(hero.refId));
        // The portrait keeps its hero slot so that its press event reports that slot back.
        _portraits[(int)Hero2Item(heroSlot)].slot = heroSlot;
    }

    public void UpdateContent(IEnumerable<Hero> heroesInParty)
    {
        for (int i = 0; i < 4; i++)
        {
            SetSlotContent(Item2Hero(i), heroesInParty.FirstOrDefault(h => h.slot == Item2Hero(i)));
        }

        // Reapplied so the selection survives the refreshed content.
        SelectHeroSlot(currentHeroSlot);
    }

    public void SelectHero(Hero hero)
    {
        SelectItemSlot(Hero2Item(hero.slot));
    }

    public void SelectHeroSlot(int heroSlot)
    {
        SelectItemSlot(Hero2Item(heroSlot));
    }

    private void SelectItemSlot(int itemSlot)
    {
        for (int i = 0; i < 4; i++)
        {
            _portraits[i].selected = (i == itemSlot);
        }

        currentHeroSlot = Item2Hero(itemSlot);
    }

    public bool SelectNextEmptySlot(IEnumerable<Hero> heroesInParty)
    {
        int pointer = currentHeroSlot;

        // Walks backwards from the current slot with wraparound and checks three slots: from -1 it
        // tries -2, -3 and -4, and from -3 it tries -4, -1 and -2. The current slot is never
        // checked, and false means all three slots tried were taken.
        for (int i = 0; i < 3; i++)
        {
            pointer--;
            if (pointer < -4)
            {
                pointer = -1;
            }

            Hero hero = heroesInParty.FirstOrDefault(a => a.slot == pointer);
            if (hero == null)
            {
                SelectHeroSlot(pointer);
                return true;
            }
        }

        return false;
    }

    private int Hero2Item(int heroSlot)
    {
        // Slot -3 gives index 2 and index 2 gives slot -3; slot 0 gives -1, which no portrait has.
        return -(heroSlot + 1);
    }

    private int Item2Hero(int itemSlot)
    {
        return -(itemSlot + 1);
    }

    private void Handle_ItemTapped(int heroSlot)
    {
        SelectItemSlot(Hero2Item(heroSlot));
        LangUtils.InvokeEvent(OnHeroSlotSelectedByUser, heroSlot);
    }

    public Hero GetHeroInSlot(int heroSlot)
    {
        return _heroesInSlots.ContainsKey(heroSlot) ? _heroesInSlots[heroSlot] : null;
    }

    public void HightlightHeroSlot(int heroSlot)
    {
        // Only a portrait that shows a hero flashes.
        if (_portraits[(int)Hero2Item(heroSlot)].heroRef != null)
        {
            _portraits[(int)Hero2Item(heroSlot)].Flash();
        }
    }
}
