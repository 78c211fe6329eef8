/*
 * One slot in the party-assembly screen. It shows a hero class portrait, a selection frame, a
 * message and either a "Change" or a "Buy" button. Initialize must run before any taps or a Flash,
 * because it stores the App and wires the portrait, buy and change buttons to callbacks that each
 * receive this item. SetContent lays the slot out based on whether a class and a hero are given
 * and whether the slot is required. Update ticks the portrait flash every frame.
 */
using UnityEngine;
using System;
using Zenmetor.RuntimeDataProtection;
using Zenmetor.Localization;

// Класс-helper, описывающий элемент выбора героя при сборе партии
public class HeroStartItem : MonoBehaviour
{
    // событие: нажатие на портрет
    public Action<HeroStartItem> OnItemPressed;
    // событие: нажатие кнопки "Заменить"
    public Action<HeroStartItem> OnItemChange;
    // событие: нажатие кнопки "Купить"
    public Action<HeroStartItem> OnItemBuy;

    public GameObject darkOverlay;
    public SpriteText selectHero;
    public SpriteText messageText;
    public UIButton changeButton;
    public UIButton buyButton;
    public GameObject selection;
    public PackedSprite image;

    // приложение
    private App _app;

    // выбранный ref класса
    private ClassHeroRef _classRef;

    // Этому герою нужна тренировка?
    private bool _needTraining;

    // выбранность (подсветка рамки) элемента, управляется снаружи
    private bool _selected = true;
    /// <summary>
    /// Setting this also shows or hides the selection frame. The field starts as true, but
    /// SetContent always resets it to false.
    /// </summary>
    public bool selected
    {
        get { return _selected; }
        set { _selected = value; UnityUtils.SetVisible(selection, value); }
    }

    // флэшатор
    private TintColorFlash _flash = new TintColorFlash();

    // Этому герою нужна тренировка?
    public bool NeedTraining()
    {
        return _needTraining;
    }
    // Вернуть выбранный РЕФ
    public ClassHeroRef GetClassRef()
    {
        return _classRef;
    }

    // инициализация
    public void Initialize(App app)
    {
        _app = app;
        // The portrait tap is taken from the ButtonProcessor on this item's own GameObject; the
        // buy and change taps come from their child buttons.
        GetComponent<ButtonProcessor>().OnButtonPressed += new Action(OnPortraitPressed);
        buyButton.GetComponent<ButtonProcessor>().OnButtonPressed += new Action(OnBuyButtonPressed);
        changeButton.GetComponent<ButtonProcessor>().OnButtonPressed += new Action(OnChangeButtonPressed);
    }

    // Обработчик событий: нажатие кнопки портрета
    private void OnPortraitPressed()
    {
        LangUtils.InvokeEvent(OnItemPressed, this);
    }

    // Обработчик событий: нажатие кнопки смены героя
    private void OnChangeButtonPressed()
    {
        LangUtils.InvokeEvent(OnItemChange,this);
    }

    // Обработчик событий: нажатие кнопки покупки героя
    private void OnBuyButtonPressed()
    {
        LangUtils.InvokeEvent(OnItemBuy, this);
    }

    // Заполнить данные элемента
    public void SetContent(ClassHeroRef heroClass, Hero hero, bool required)
    {
        _classRef = heroClass;

        selected = false;   
        // With no class given, the "select hero" hint is shown and the portrait plays the "None"
        // animation.
        bool isHeroContent = hero != null;
        bool isClassContent = heroClass != null;
        UnityUtils.SetVisible(selectHero.gameObject, !isClassContent);
        // показать портрет класса
        image.PlayAnim(isClassContent ? heroClass.texturePortrait : "None");

        bool setMessageObject = false;
        string message = string.Empty;

        // Training is flagged only when a hero is present and its state is NEED; an empty slot
        // always reports false.
        _needTraining = isHeroContent && hero.training == Hero.TrainingState.NEED;

        // A required slot always dims and hides "Change". It offers "Buy" only when no hero fills
        // it, and it is the only case that sets a message; otherwise the message is empty.
        if (required)
        {
            setMessageObject = !isHeroContent;
            UnityUtils.SetVisible(changeButton.gameObject, false);
            UnityUtils.SetVisible(buyButton.gameObject, !isHeroContent);
            UnityUtils.SetVisible(darkOverlay, true);
            message = Zenmetor.Localization.Strings.GetString("Required for this mission!");
        }
        else
        {
            setMessageObject = isHeroContent;
            UnityUtils.SetVisible(darkOverlay, false);
            UnityUtils.SetVisible(buyButton.gameObject, false);
            UnityUtils.SetVisible(changeButton.gameObject, isHeroContent);
        }

        if (setMessageObject)
        {
            // сдвинуть текст сообщения по вертикали
            float yPos = isHeroContent ? 19f : 36f;
            Vector3 textPos = messageText.transform.localPosition;
            messageText.transform.localPosition = new Vector3(textPos.x, yPos, textPos.z);
        }
        else
        {
            Vector3 textPos = messageText.transform.localPosition;
            messageText.transform.localPosition = new Vector3(textPos.x, 5f, textPos.z);
        }

        messageText.Text = message;
    }

    // мигнуть портретом
    public void Flash()
    {
        // This uses the App stored by Initialize, so Initialize must have run first.
        _flash.Start(_app, image.gameObject);
    }

    // обновление
    private void Update()
    {
        _flash.Update();
    }
}
