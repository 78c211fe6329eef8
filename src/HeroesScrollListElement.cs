/*
 * One row of a hero list: a portrait prefab loaded in Awake, a name and description, and a
 * background recoloured on selection. A tap on the portrait or on the row button raises
 * HeroSelected with the row's hero, then ElementTapped. The hero is null for the "All Items" row.
 * Only a tap on the row button also marks the row selected, and Init must be called to hook that
 * button.
 */
using UnityEngine;
using System;

public class HeroesScrollListElement : MonoBehaviour
{
    public event Action<Hero> HeroSelected;
    public event Action ElementTapped;

    public Transform portraitOffset;
    public ButtonProcessor heroButton;
    public GameObject disablerButton;
    public SpriteText heroLabel;
    public SpriteText heroDescriptionLabel;
    public PackedSprite background;

    public Color normalColour = new Color(1f, 1f, 1f, 1f);
    public Color selectionColour = new Color(1f, 0f, 0f, 1f);
    private HeroPortraitStd _portrait;
    private Hero _hero;
    /// <summary>
    /// Starts false, so the background keeps its prefab colour until the selection first changes.
    /// </summary>
    private bool _selected = false;

    public bool selected
    {
        get { return _selected; }
        set
        {
            if (_selected != value)
            {
                _selected = value;

                if (value)
                {
                    background.Color = selectionColour;
                }
                else
                {
                    background.Color = normalColour;
                }
            }
        }
    }

    public void Awake()
    {
        GameObject portraitGO = AssetBundlesUtils.CheckLoadAndInstantiatePrefab(App.uiPath + "HeroesPortraits/HeroPortrait");
        portraitGO.transform.parent = portraitOffset;
        portraitGO.transform.localPosition = Vector3.zero;

        _portrait = portraitGO.GetComponent<HeroPortraitStd>();
        _portrait.selected = false;
        // The portrait starts empty and unselected until SetHero fills it.
        _portrait.SetContent(null);
        _portrait.PortraitPressed += OnPortraitPressed;
    }

    public void Init()
    {
        heroButton.OnButtonPressed += OnElementPressed;
    }

    public void SetHero(Hero hero)
    {
        // A null hero turns the row into an "All Items" entry.
        _hero = hero;
        if (hero != null)
        {
            _hero = hero;
            ClassHeroRef heroRef = Reference.Find<ClassHeroRef>(hero.refId);
            heroLabel.Text = heroRef.name;
            heroDescriptionLabel.Text = heroRef.description;
            _portrait.SetContent(heroRef);
        }
        else
        {
            heroLabel.Text = Zenmetor.Localization.Strings.GetString("All Items");
            heroDescriptionLabel.Text = Zenmetor.Localization.Strings.GetString(string.Empty);
            _portrait.SetContentStuff();
        }
    }

    private void OnPortraitPressed(string refID)
    {
        LangUtils.InvokeEvent(HeroSelected, _hero);
        LangUtils.InvokeEvent(ElementTapped);
    }

    private void OnElementPressed()
    {
        // Marks this row selected, then raises the same events as a portrait tap; the refID
        // argument is not read.
        selected = true;
        OnPortraitPressed(string.Empty);
    }

    public void EnableButton()
    {
        // A zero scale collapses the disabler object; DisableButton restores it to full size with
        // Vector3.one.
        disablerButton.transform.localScale = Vector3.zero;
    }

    public void DisableButton()
    {
        disablerButton.transform.localScale = Vector3.one;
    }
}
