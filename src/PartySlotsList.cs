/*
 * Builds a row of hero slot buttons, shows the icon of the party hero in each slot, and tracks the
 * slot tapped last. Heroes are matched to buttons by slot key, and icons come from the texture of
 * the hero's HeroShopItem, so shopConfig must be set before Start.
 */
using UnityEngine;
using System.Collections.Generic;

public class PartySlotsList : MonoBehaviour {

    public static int slotsNum = 4;

    private IntButtonProcessor _selectedButton = null;

    /// <summary>
    /// Null when nothing is selected or when the selected slot holds no hero.
    /// </summary>
    public Hero selectedHero {
        get {
            if ( _selectedButton != null )
            {
                int slot =_selectedButton.GetComponent<IntButtonProcessor>().data;
                if ( _heroesList.ContainsKey ( slot ) )
                {
                    return _heroesList[slot];
                }
            }
            return null;
        }
    }

    private Dictionary<int, Hero> _heroesList = new Dictionary<int, Hero>();
    private Dictionary<int, IntButtonProcessor> _heroesButtons = new Dictionary<int, IntButtonProcessor>();

    public ShopConfig shopConfig = null;

    public float spacing = 2.0f;

    // Use this for initialization
	void Start () {

        foreach ( Hero h in App.Instance().coreCtx.heroesInParty )
        {
            // A later hero with the same slot replaces an earlier one.
            _heroesList[h.slot] = h;
        }

        float sumSizeX = 0;

        for( int i = 0; i < slotsNum; i ++ )
        {
            GameObject slotObject = AssetBundlesUtils.LoadAndInstantiatePrefab ( App.uiPath + "HeroSlot");
            slotObject.transform.parent = transform;
            // Each slot sits after the summed widths of the earlier slots plus one spacing per
            // gap. With widths of 3 and spacing 2 the positions are x = 0, 5 and 10.
            slotObject.transform.localPosition = new Vector3 ( sumSizeX + spacing * i, 0, 0 );

            IntButtonProcessor btnProc = slotObject.GetComponent<IntButtonProcessor>();
            sumSizeX += btnProc.size.x;

            // Keys run from -1 to -slotsNum, so a hero matches a button only when its slot holds
            // one of those values.
            btnProc.data = -i - 1;

            btnProc.OnButtonPressed += OnSlotTaped;
            _heroesButtons.Add ( btnProc.data, slotObject.GetComponent<IntButtonProcessor>() );
            
            UnityUtils.FindChild(slotObject, "SlotFrame").SetActiveRecursively(false);

            Hero h;
            _heroesList.TryGetValue ( btnProc.data, out h );

            if ( h != null )
            {
                HeroShopItem item = shopConfig.FindItemById(h.refId) as HeroShopItem;

                Texture2D heroIcon = Resources.Load ( "UI/Heroes/" + item.texture ) as Texture2D;

                slotObject.GetComponent<UIButton>().SetTexture ( heroIcon );
                
            }
        }
    }

    public void RefreshHeroIcons ()
    {
        _heroesList.Clear();
        foreach ( Hero h in App.Instance().coreCtx.heroesInParty )
        {
            _heroesList[h.slot] = h;
        }

        foreach(KeyValuePair<int, IntButtonProcessor> keyVal in _heroesButtons)
        {
            
            Hero hero;
            // Empty slots are skipped, so an icon already on such a button stays in place.
            if ( !_heroesList.TryGetValue ( keyVal.Key, out hero ) || hero == null )
            {
                continue;
            }
            HeroShopItem item = shopConfig.FindItemById(hero.refId) as HeroShopItem;

            Texture2D heroIcon = Resources.Load ( "UI/Heroes/" + item.texture ) as Texture2D;

            keyVal.Value.GetComponent<UIButton>().SetTexture ( heroIcon );
        }

    }

    /// <summary>
    /// Moves the highlight frame from the previously selected button to the tapped one. The first
    /// tap only shows the frame.
    /// </summary>
    void OnSlotTaped ( int slotID )
    {
        if ( _selectedButton != null )
        {
            UnityUtils.FindChild( _selectedButton.gameObject, "SlotFrame").SetActiveRecursively(false);
        }

        _selectedButton = _heroesButtons[slotID];

        UnityUtils.FindChild(_selectedButton.gameObject, "SlotFrame", true).SetActiveRecursively(true);
    }
}
