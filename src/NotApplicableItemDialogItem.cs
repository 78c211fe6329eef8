/*
 * One row in the list of heroes able to use an item. It shows a hero portrait and either a hire
 * button or an equip button. Presses are forwarded through two events that pass the row itself.
 * Initialize wires the buttons, and SetContent fills the portrait and decides which button is
 * visible.
 */
using System;
using Zenmetor.Localization;
using UnityEngine;

public class NotApplicableItemDialogItem : MonoBehaviour
{
    public SimpleSprite image;
    public UIButton buyButton;
    public UIButton equipButton;

    public Action<NotApplicableItemDialogItem> OnBuyPressed;
    public Action<NotApplicableItemDialogItem> OnEquipPressed;

    private App _app;
    private ClassHeroRef _classRef;
    private Hero _hero;

    public ClassHeroRef GetClassRef()
    {
        return _classRef;
    }

    public Hero GetHero()
    {
        return _hero;
    }

    public void Initialize(App app, UIScrollList scrollList)
    {
        _app = app;
        ButtonProcessor buttonProc = buyButton.GetComponent<ButtonProcessor>();
        buttonProc.OnButtonPressed += OnBuyButtonPressed;
        // Each button's processor is also given the scroll list that holds this row.
        buttonProc.SetScrollList(scrollList);

        buttonProc = equipButton.GetComponent<ButtonProcessor>();
        buttonProc.OnButtonPressed += OnEquipButtonPressed;
        buttonProc.SetScrollList(scrollList);
    }

    private void OnBuyButtonPressed()
    {
        // Passes this row to the handlers so they can read its class or hero.
        LangUtils.InvokeEvent(OnBuyPressed, this);
    }

    private void OnEquipButtonPressed()
    {
        LangUtils.InvokeEvent(OnEquipPressed, this);
    }

    public void SetContent(ClassHeroRef classRef, Hero hero)
    {
        // A null class falls back to the portrait name "None". "Std" is appended to the name, so
        // portrait "Mage" becomes uiTexturesPath + "Heroes/MageStd".
        string heroPortrait = classRef == null ? "None" : classRef.texturePortrait;
        heroPortrait = App.uiTexturesPath + "Heroes/" + heroPortrait + "Std";
        Texture2D tex = AssetBundlesUtils.CheckLoadAndInstantiateTexture(heroPortrait);
        image.SetTexture(tex);
        image.SetUVs(new Rect(0, 0, 1, 1));

        _hero = hero;
        _classRef = classRef;

        // A null hero means the class is not owned, so only the hire button shows. Otherwise only
        // the equip button shows.
        if (hero == null)
        {
            buyButton.Text = Strings.GetString("Hire");
            UnityUtils.SetVisible(buyButton.gameObject, true);
            UnityUtils.SetVisible(equipButton.gameObject, false);
        }
        else
        {
            equipButton.Text = Strings.GetString("Equip");
            UnityUtils.SetVisible(equipButton.gameObject, true);
            UnityUtils.SetVisible(buyButton.gameObject, false);
        }
    }
}
