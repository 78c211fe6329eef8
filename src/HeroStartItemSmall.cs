/*
 * A scroll-list card for one hero class in the roster. It shows the class portrait, the hero's
 * level or a level-up pair, a status message, a training timer, and at most one of the "Buy" and
 * "extra" buttons. Initialize wires the portrait, buy and extra buttons to the scroll list and to
 * callbacks that receive this card. SetContent resets the state flags and picks a layout: free,
 * training, unspent points, training needed, or normal. It then refreshes the dim overlay. Update
 * ticks the flash and, while a training timer is active, polls the global timers until the timer
 * is gone, then switches the card to its "Training Complete!" layout.
 */
using UnityEngine;
using System;
using Zenmetor.RuntimeDataProtection;
using Zenmetor.Localization;
using System.Text;

// Класс-helper, описывающий элемент выбора героя при сборе партии
public class HeroStartItemSmall : MonoBehaviour
{
    // событие: нажатие на портрет
    public Action<HeroStartItemSmall> OnItemPressed;
    // событие: Нажатие кнопки "Купить"
    public Action<HeroStartItemSmall> OnBuyPressed;
    // событие: нажатие кнопки "Дополнительно"
    public Action<HeroStartItemSmall> OnExtraPressed;

    // Затемнение и сообщение поверх портрета
    public GameObject darkOverlay;
    public SpriteText messageText;

    // Уровень героя и таймер
    public SpriteText heroLeftLevel;
    public GameObject heroLeftLevelObject;
    public SpriteText heroRightLevel;
    public GameObject heroRightLevelObject;
    public SpriteText timerText;
    public GameObject timerObject;

    public GameObject selection;
    public SimpleSprite image;

    public UIButton buyButton;
    public UIButton extraButton;
    public UIButton button;

    // последнее значение таймера
    private int _seconds = -2;

    // таймер тренировки и флаг его обновления
    private string _timerId;
    /// <summary>
    /// Set only when SetContent lands in the training branch, and cleared by Update once the timer
    /// stops being present.
    /// </summary>
    private bool _updateTimer;

    // приложение
    private App _app;

    // выбранный ref класса
    private ClassHeroRef _classRef;

    // выбранность элемента, управляется снаружи
    private bool _selected = true;
    public bool selected { get { return _selected; } set { _selected = value; UnityUtils.SetVisible(selection, value); } }

    // находится ли герой в тренинге
    private bool _training;
    public bool IsTraining() { return _training; }

    // У героя есть нераспределённые очки умений
    private bool _spendPoints;
    public bool SpendPoints() { return _spendPoints; }

    // Герою нужна тренировка
    private bool _needTraining;
    public bool NeedTraining() { return _needTraining; }

    public ClassHeroRef GetClassRef()
    {
        return _classRef;
    }

    // флэшатор
    private TintColorFlash _flash = new TintColorFlash();

    // инициализация
    public void Initialize(App app, UIScrollList scrollList)
    {
        this._app = app;

        ButtonProcessor btnProc = button.GetComponent<ButtonProcessor>();
        // Besides the tap, a press/release signal from the portrait button tints the portrait
        // while it is held.
        btnProc.OnPressDetected  += new Action<bool>(OnPortraitPressDetected);
        btnProc.OnButtonPressed += new Action(OnPortraitPressed);
        btnProc.SetScrollList(scrollList);

        btnProc = buyButton.GetComponent<ButtonProcessor>();
        btnProc.OnButtonPressed += new Action(OnBuyButtonPressed);
        btnProc.SetScrollList(scrollList);

        btnProc = extraButton.GetComponent<ButtonProcessor>();
        btnProc.OnButtonPressed += new Action(OnExtraButtonPressed);
        btnProc.SetScrollList(scrollList);
    }

    // Обработчик событий: нажатие кнопки портрета
    private void OnPortraitPressed()
    {
        LangUtils.InvokeEvent(OnItemPressed,this);
    }

    // Обработчик событий: нажатие кнопки "Купить"
    private void OnBuyButtonPressed()
    {
        LangUtils.InvokeEvent(OnBuyPressed,this);
    }

    // Обработчик событий: нажатие кнопки "Экстра"
    private void OnExtraButtonPressed()
    {
        LangUtils.InvokeEvent(OnExtraPressed,this);
    }

    // Обновить диммер
    public void UpdateOverlay()
    {
        // The card is dimmed if any status flag is set or it is selected. For example, an
        // unselected hero with unspent points is still dimmed; only a selected or flagged card is
        // shown dimmed.
        if (_training || _needTraining || _spendPoints || this.selected)
        {
            // показать диммер
            UnityUtils.SetVisible(darkOverlay, true);
        }
        else
        {
            // скрыть диммер
            UnityUtils.SetVisible(darkOverlay, false);
        }
    }

    // Подсветить портрет при нажатии
    private void OnPortraitPressDetected(bool press)
    {
        // показать/скрыть подсветку
        Color tint = ButtonProcessor.usualColour;
        if (press)
            tint = ButtonProcessor.highlightingColour;

        // перекрасить
        image.renderer.material.SetColor("_TintColor", tint);
    }

    // Заполнить данные элемента
    public void SetContent(ClassHeroRef classRef, Hero hero)
    {
        // The texture path is built from the class portrait name plus "Std"; a null class uses
        // "None". For example, a portrait named "Knight" loads App.uiTexturesPath +
        // "Heroes/KnightStd". The full 0–1 UV rectangle shows the whole texture.
        string spritePreviewTexture = classRef == null ? "None" : classRef.texturePortrait;
        string path = App.uiTexturesPath + "Heroes/" + spritePreviewTexture + "Std";
        Texture2D texture = AssetBundlesUtils.CheckLoadAndInstantiateTexture(path);
        image.SetTexture(texture);
        image.SetUVs(new Rect(0f, 0f, 1f, 1f));

        // All flags are cleared before the branches below, so a card refilled with different
        // content does not keep its earlier state.
        _classRef = classRef;
        _updateTimer = false;
        _needTraining = false;
        _spendPoints = false;
        _training = false;

        if (hero == null)
        {
            // Герой свободен
            buyButton.Text = Strings.GetString("Hire");
            UnityUtils.SetVisible(extraButton.gameObject, false);
            UnityUtils.SetVisible(buyButton.gameObject, true);
            UnityUtils.SetVisible(heroRightLevelObject, false);
            UnityUtils.SetVisible(heroLeftLevelObject, false);
            UnityUtils.SetVisible(messageText.gameObject, false);
            UnityUtils.SetVisible(timerObject, false);
        }
        else
        {
            // Unspent points are worked out for every present hero. The branch order still gives
            // training priority: a hero under training with unspent points shows the training
            // layout, but _spendPoints stays true and keeps the card dimmed.
            _spendPoints = new SkillsTreeCalculator(hero).GetCurAvailablePoints(_app.coreCtx) > 0;
            UnityUtils.SetVisible(heroRightLevelObject, true);

            if (hero.training == Hero.TrainingState.UNDER)
            {
                // Герой занят на тренировке
                _training = true;

                _updateTimer = true;
                _timerId = hero.trainingTimerId;

                // During training the card shows the level pair current → current + 1. For
                // example, a level 4 hero shows 4 on the left and 5 on the right.
                heroRightLevel.Text = (hero.level + 1).ToString();
                heroLeftLevel.Text = hero.level.ToString();

                messageText.Text = Strings.GetString("Hero is Training!");
                // The message is placed at y = 9 here; the other message layouts use -8.
                messageText.transform.localPosition = new Vector3(0f, 9f, -1.5f);

                UnityUtils.SetVisible(extraButton.gameObject, false);
                UnityUtils.SetVisible(buyButton.gameObject, false);
                UnityUtils.SetVisible(heroLeftLevelObject, true);
                UnityUtils.SetVisible(messageText.gameObject, true);
                UnityUtils.SetVisible(timerObject, true);
            }
            else if (_spendPoints)
            {
                // У героя есть нераспределённые очки умений
                heroRightLevel.Text = hero.level.ToString();
                UnityUtils.SetVisible(heroLeftLevelObject, false);
                UnityUtils.SetVisible(timerObject, false);

                messageText.Text = Strings.GetString("Spend Points!");
                // This branch shows a single level and offers "Spend" through the extra button.
                messageText.transform.localPosition = new Vector3(0f, -8f, -1.5f);
                UnityUtils.SetVisible(messageText.gameObject, true);
                extraButton.Text = Strings.GetString("Spend");
                UnityUtils.SetVisible(extraButton.gameObject, true);
                UnityUtils.SetVisible(buyButton.gameObject, false);
            }
            else if (hero.training == Hero.TrainingState.NEED)
            {
                // Тренировка доступна
                _needTraining = true;
                UnityUtils.SetVisible(timerObject, false);
                // Like training, this branch shows the level pair, but without a timer, and offers
                // "Train" through the same extra button.
                heroRightLevel.Text = (hero.level + 1).ToString();
                heroLeftLevel.Text = hero.level.ToString();

                messageText.Text = Strings.GetString("Train Your Hero!");
                messageText.transform.localPosition = new Vector3(0f, -8f, -1.5f);
                UnityUtils.SetVisible(heroLeftLevelObject, true);
                UnityUtils.SetVisible(messageText.gameObject, true);

                extraButton.Text = Strings.GetString("Train");
                UnityUtils.SetVisible(extraButton.gameObject, true);
                UnityUtils.SetVisible(buyButton.gameObject, false);
            }
            else
            {
                // Герой в обычном состоянии
                UnityUtils.SetVisible(extraButton.gameObject, false);
                UnityUtils.SetVisible(buyButton.gameObject, false);
                heroRightLevel.Text = hero.level.ToString();
                UnityUtils.SetVisible(heroLeftLevelObject, false);
                UnityUtils.SetVisible(messageText.gameObject, false);
                UnityUtils.SetVisible(timerObject, false);
            }
        }

        UpdateOverlay();
    }

    // мигнуть портретом
    public void Flash()
    {
        _flash.Start(_app, image.gameObject);
    }

    // обновление
    private void Update()
    {
        // применить флэшатор
        _flash.Update();

        // анализировать таймер
        if (_updateTimer)
        {
            bool outdated = false;
            // The timer is polled on every frame while _updateTimer is set.
            TimerState timerOn = _app.globalTimers.CheckTimer(_timerId, out outdated);
            if (!outdated && timerOn == TimerState.Present)
            {
                TimeSpan timeLeft = _app.globalTimers.TimeLeft(_timerId);

                // обновлять только если изменились секунды - иначе лишние перерисовки
                if (_seconds != timeLeft.Seconds)
                {
                    _seconds = timeLeft.Seconds;
                    timerText.Text = GlobalTimers.GetStringByTimeSpan(timeLeft, GlobalTimers.TimeFormat.DD_HH_MM_SS);
                }
            }
            else if (timerOn == TimerState.PresentButUnavailable)
            {
                // The -1 marker makes the "unavailable" text get written once, not every frame.
                // Leaving that state changes the seconds value, so the next present reading
                // redraws.
                if (_seconds != -1)
                {
                    _seconds = -1;
                    timerText.Text = GlobalTimers.GetStringForUnavailableTime();
                }
            }
            else
            {
                // таймер уже отработал
                messageText.transform.localPosition = new Vector3(0f, -8f, -1.5f);
                messageText.Text = Strings.GetString("Training Complete!");
                extraButton.Text = Strings.GetString("Finish");
                UnityUtils.SetVisible(extraButton.gameObject, true);
                UnityUtils.SetVisible(buyButton.gameObject, false);
                UnityUtils.SetVisible(timerObject, false);
                _updateTimer = false;
            }
        }
    }
}
