/*
 * Drop-down hero picker. A button toggles a rolling panel whose scroll list holds a "none" entry
 * followed by one entry per party and reserve hero; picking an entry updates the label and
 * portrait and raises HeroSelected. Init must run first: it stores the App, creates the portrait,
 * builds the list and makes both the button and the modal background toggle the panel, which
 * Shutdown undoes. _heroesElements maps each listed hero to its element so the highlight can move
 * between entries, and _nullElement stands for having no hero chosen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ChooseHeroButton : MonoBehaviour
{
    public event Action<Hero> HeroSelected;

    public UIAnimator heroesListPanel;
    public GameObject modalBackground;
    public Transform heroOffset;
    public GameObject heroesPanel;
    public UIScrollList heroesScrollList;
    public SpriteText leftArrow;
    public SpriteText rightArrow;
    public SpriteText buttonLabel;
    /// <summary>
    /// Rebuilt from scratch by every RefreshHeroesList, so an element reference is only valid until
    /// the next refresh.
    /// </summary>
    private Dictionary<Hero, HeroesScrollListElement> _heroesElements = new Dictionary<Hero, HeroesScrollListElement>();

    private HeroPortraitStd _portrait;

    private Hero _selectedHero;

    /// <summary>
    /// Entry meaning "no hero"; recreated on each refresh and always kept at list index 0.
    /// </summary>
    private HeroesScrollListElement _nullElement;

    private App _app;
    
    public Hero selectedHero
    {
        get{ return _selectedHero; }
        set
        {
            // Assigning the current hero does nothing; RefreshHeroesList calls SetSelectedHero
            // directly so the same hero is re-highlighted on the new elements.
            if( _selectedHero != value )
            {
                SetSelectedHero(value);
            }
        }
    }
    
    public void Init(App app, ShopConfig shopConfig)
    {
        _app = app;
        // The background stays hidden until the list is first opened.
        this.modalBackground.SetActiveRecursively(false);

        this._portrait = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "HeroesPortraits/HeroPortrait").GetComponent<HeroPortraitStd>();

        this._portrait.transform.parent = heroOffset;
        this._portrait.transform.localPosition = Vector3.zero;
        this._portrait.transform.localScale = new Vector3(0.6f,0.6f,1f);
        this._portrait.SetContent( null );
        this._portrait.selected = false;

        // Needs _app, which is why it is stored at the top of Init.
        RefreshHeroesList();

        this.GetComponent<ButtonProcessor>().OnButtonPressed += this.ShowHideHeroesList;
        this.modalBackground.GetComponent<ButtonProcessor>().OnButtonPressed += this.ShowHideHeroesList;
        this.modalBackground.GetComponent<ButtonProcessor>().SetScrollList(this.heroesScrollList);
    }

    public void Shutdown()
    {
        this.GetComponent<ButtonProcessor>().OnButtonPressed -= this.ShowHideHeroesList;
        this.modalBackground.GetComponent<ButtonProcessor>().OnButtonPressed -= this.ShowHideHeroesList;
        this._portrait = null;
        HeroSelected = null;
    }

    /// <summary>
    /// A listed hero takes the highlight from the previous hero's element, or from the null element
    /// if the previous one wasn't listed, and names the button. A null or unlisted hero highlights
    /// the null element and shows the localized "Choose Your Hero" text. _nullElement must already
    /// exist, so this runs only after a refresh.
    /// </summary>
    private void SetSelectedHero(Hero hero)
    {
        string heroTexturePortrait = "None";
        if (hero != null && _heroesElements.ContainsKey(hero))
        {
            if (_selectedHero != null && _heroesElements.ContainsKey(_selectedHero))
            {
                _heroesElements[_selectedHero].selected = false;
            }
            else
            {
                _nullElement.selected = false;
            }
            ClassHeroRef reference = Reference.Find<ClassHeroRef>(hero.refId);
            buttonLabel.Text = reference.name;
            heroTexturePortrait = reference.texturePortrait;
            _heroesElements[hero].selected = true;
        }
        else
        {
            if (_selectedHero != null && _heroesElements.ContainsKey(_selectedHero))
            {
                _heroesElements[_selectedHero].selected = false;
            }
            _nullElement.selected = true;
            buttonLabel.Text = Zenmetor.Localization.Strings.GetString("Choose Your Hero");
        }
        _selectedHero = hero;
        // The portrait follows the stored hero even when that hero has no element in the list.
        if (hero == null)
        {
            _portrait.SetContentStuff();
        }
        else
        {
            _portrait.SetContent(Reference.Find<ClassHeroRef>(hero.refId));
        }
        _portrait.selected = false;
    }

    public void RefreshHeroesList()
    {
        // Drops the old items and map entries before rebuilding.
        heroesScrollList.ClearList(true);
        _heroesElements.Clear();
        CoreContext coreCtx = _app.coreCtx;
        List<Hero> heroesInParty = new List<Hero>(coreCtx.heroesInParty);
        List<Hero> heroesInReserve = new List<Hero>(coreCtx.heroesInReserve);
        // Orders party heroes by absolute slot, so slots -2, 1 and 3 sort as 1, -2, 3.
        heroesInParty.Sort(delegate(Hero i, Hero j){
            return Math.Sign(Math.Abs(i.slot) - Math.Abs(j.slot));
        }
        );
        List<Hero> heroes = new List<Hero>();
        heroes.AddCollection(heroesInParty);
        heroes.AddCollection(heroesInReserve);
        // Each hero is later inserted at index 1, which reverses the order again. For party A, B
        // and reserve R: reversed gives R, B, A; inserting gives none,R, then none,B,R, then
        // none,A,B,R, so the list shows party heroes by slot and then the reserve.
        heroes.Reverse();
        _nullElement = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "HeroesScrollListElement").GetComponent<HeroesScrollListElement>();
        _nullElement.Init();
        _nullElement.SetHero(null);
        GameObject heroContainer = new GameObject("heroContainer");
        UIListItemContainer heroScrollItem = heroContainer.AddComponent<UIListItemContainer>();
        _nullElement.transform.parent = heroScrollItem.transform;
        _nullElement.transform.localPosition = Vector3.zero;
        heroesScrollList.InsertItem(heroScrollItem, 0);
        heroScrollItem.ScanChildren();
        _nullElement.selected = false;
        _nullElement.HeroSelected += this.OnHeroTapped;
        _nullElement.ElementTapped += this.ShowHideHeroesList;
        _nullElement.heroButton.SetScrollList(heroesScrollList);
        // Applies the stored enable state to the freshly created null element.
        if (allItemsEnabled)
        {
            EnableAllItemsSelector();
        }
        else
        {
            DisableAllItemsSelector();
        }
        foreach (Hero current in heroes)
        {
            HeroesScrollListElement heroesScrollListElement = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "HeroesScrollListElement").GetComponent<HeroesScrollListElement>();
            heroesScrollListElement.Init();
            heroesScrollListElement.SetHero(current);
            _heroesElements[current] = heroesScrollListElement;
            heroContainer = new GameObject("heroContainer");
            heroScrollItem = heroContainer.AddComponent<UIListItemContainer>();
            heroesScrollListElement.transform.parent = heroScrollItem.transform;
            heroesScrollListElement.transform.localPosition = Vector3.zero;
            heroesScrollList.InsertItem(heroScrollItem, 1);
            heroScrollItem.ScanChildren();
            heroesScrollListElement.selected = false;
            heroesScrollListElement.HeroSelected += this.OnHeroTapped;
            heroesScrollListElement.ElementTapped += this.ShowHideHeroesList;
            heroesScrollListElement.heroButton.SetScrollList(heroesScrollList);
        }
        // Run once, after every item has been inserted.
        heroesScrollList.SetupCameraAndSizes();
        // Restores the previous selection on the new elements; a hero no longer listed falls back
        // to the null element.
        SetSelectedHero(_selectedHero);
    }

    private void OnHeroTapped(Hero hero)
    {
        SetSelectedHero(hero);
        // The UI is updated before subscribers hear about the choice.
        HeroSelected.InvokeEvent(hero);
    }

    public bool showHeroesList
    {
        get
        {
            return _showHeroesList;
        }

        set
        {
            if (_showHeroesList != value)
            {
                // The open state is mirrored to the App; closing also scrolls the list back to the
                // top.
                this._app.isHeroListShown = value;
                _showHeroesList = value;
                if (value)
                {
                    this.ShowModalBackground();
                    this.heroesListPanel.RollOn(null);
                }
                else
                {
                    this.HideModalBackground();
                    this.heroesListPanel.RollOff(null);
                    this.heroesScrollList.ScrollListTo(0f);
                }
            }
        }
    }

    private void ShowModalBackground()
    {
        this.modalBackground.SetActiveRecursively(true);
    }

    private void HideModalBackground()
    {
        this.modalBackground.SetActiveRecursively(false);
    }

    private void ShowHideHeroesList()
    {
        this.showHeroesList = !this.showHeroesList;
    }
    /// <summary>
    /// Remembered so each refresh can apply it to the new null element.
    /// </summary>
    private bool allItemsEnabled = true;

    public void EnableAllItemsSelector()
    {
        this.allItemsEnabled = true;
        // Before the first refresh there is no null element yet, so only the flag is recorded.
        if (this._nullElement != null)
        {
            this._nullElement.EnableButton();
        }
    }

    public void DisableAllItemsSelector()
    {
        this.allItemsEnabled = false;
        if (this._nullElement != null)
        {
            this._nullElement.DisableButton();
        }
    }

    /// <summary>
    /// Starts true, so the first toggle sets it false and rolls the panel off.
    /// </summary>
    private bool _showHeroesList = true;

	void OnDestroy () 
	{
        _app = null;
	}

}
