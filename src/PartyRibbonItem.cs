/*
 * One party slot that rebuilds its portrait whenever its content changes. SetContent destroys the
 * previous object, loads a prefab whose name ends in the hero's portrait texture or "None", and
 * wires its press event. Taps pass on as OnTapped only when the pressed portrait's slot equals
 * this item's slotIndex.
 */
using System;
using UnityEngine;

public class PartyRibbonItem
{
    public event Action<PartyRibbonItem> OnTapped;

    public int slotIndex { get; private set;}
    public Hero assignedHero { get; private set; }

    private GameObject goItem;
    private PartyRibbon ribbon;
    public HeroPortrait portrait;
    /// <summary>
    /// Kept so that a rebuilt portrait returns to the position last given to SetPosition.
    /// </summary>
    private Vector3 localPosition;
    private bool contentInited = false;

    public PartyRibbonItem(int slotIndex, PartyRibbon ribbon)
    {
        this.slotIndex = slotIndex;
        this.ribbon = ribbon;

        // Builds the empty portrait at once, so portrait is set as soon as construction finishes.
        SetContent(null);
    }

    public void SetContent(Hero hero)
    {
        assignedHero = hero;

        if (goItem != null)
        {
            GameObject.DestroyObject(goItem);
        }

        string titlePortrait = assignedHero == null ? "None" : assignedHero.GetHeroRef().texturePortrait;
        goItem = AssetBundlesUtils.LoadAndInstantiatePrefab(
            App.uiPath + "HeroesPortraits/HeroPortrait" + titlePortrait
        );

        portrait = goItem.GetComponent<HeroPortrait>();
        portrait.PortraitWithSlotPressed += Handle_ItemTapped;
        portrait.selected = false;
        portrait.slot = slotIndex;
        portrait.transform.parent = ribbon.transform;
        portrait.transform.localPosition = localPosition;
        portrait.transform.localScale = new Vector3(0.7f, 0.7f, 1f);

        // An empty slot puts "Tap to Add" in its first SpriteText child.
        if (titlePortrait == "None")
        {
            portrait.gameObject.GetComponentInChildren<SpriteText>().Text = Zenmetor.Localization.Strings.GetString("Tap to Add");
        }
    }

    public void SetSelection(bool selected)
    {
        portrait.selected = selected;
    }

    private void Handle_ItemTapped(int portraitIndex)
    {
        if (portraitIndex == slotIndex)
        {
            LangUtils.InvokeEvent(OnTapped, this);
        }
    }

    public Vector2 GetSize()
    {
        return portrait.GetSize();
    }

    public void SetPosition(Vector3 pos)
    {
        localPosition = pos;
        portrait.transform.localPosition = pos;
    }

    void OnDestroy()
    {
        if (goItem != null)
            GameObjectCache.Destroy(goItem);
    }
}
