/*
 * Offers to train a hero up to the next level for soft currency. It shows the class name, the
 * price, the training duration and the hero's 3D model in its idle clip. The price and duration
 * come from the level reference at the index of the hero's current level, and the same lookup is
 * repeated when Train is pressed. The Cancel and Train buttons send their ids to one handler;
 * Escape outside the tutorial goes through the same handler as Cancel. A successful Train check
 * closes the dialog, marks core data for saving and raises OnTrainButtonTap with the price. Cancel
 * closes the dialog and raises OnCancelButtonTap.
 */
using UnityEngine;
using System;
using Zenmetor.RuntimeDataProtection;

// Класс-диалог на тренировку героя
public class HeroTrainDialog : AbstractDialog
{
    // событие_1: кнопка "отмена"
    public event Action OnCancelButtonTap;
    // событие_2: кнопка "тренировать"
    public event Action<int> OnTrainButtonTap;

    public SpriteText trainPriceLabel;
    public SpriteText trainTimer;
    public SpriteText heroClassText;
    public UIButton cancelButton;
    public UIButton trainButton;
    public SpriteText trainWithPriceLabel;
    public SpriteText trainForFreeLabel;
    public SimpleSprite hero3DViewBounds;

    private Hero _hero;
    private Hero3DView _hero3DView;

    // Анимация, которая сейчас проигрывается
    private Animation _heroAnimation;
    // последний таймStamp
    private float _time;

    // Фабричный метод
    public static HeroTrainDialog ShowDialog(App app, Hero hero)
    {
        // создать и вернуть диалог
        HeroTrainDialog dialog = ShowDialog(app, "HeroTrainDialog") as HeroTrainDialog;

        // заполнить
        dialog.Initialize(hero);

        // вернуть
        return dialog;
    }

    // вернуть префаб
    protected override string GetPrefabName()
    {
        return "HeroTrainDialog";
    }

    // заполнить содержимое
    private void Initialize(Hero hero)
    {
        _hero = hero;

        // класс героя
        heroClassText.Text = hero.GetHeroRef().name;

        // получить следующий левел героя и заполнить данные о цене тренировки
        ProgressLevelRef lvl = GetNextLevel(hero);
        // A price of zero or less counts as free. In that case only the "Train FREE" label is
        // shown; otherwise only "Train" is shown. The price label is filled either way.
        bool requiredSoft = lvl.softPrice <= 0;
        trainPriceLabel.Text = lvl.softPrice.ToString();

        trainWithPriceLabel.Text = Zenmetor.Localization.Strings.GetString("Train");
        UnityUtils.SetVisible(trainWithPriceLabel.gameObject, !requiredSoft);

        trainForFreeLabel.Text = Zenmetor.Localization.Strings.GetString("Train FREE");
        UnityUtils.SetVisible(trainForFreeLabel.gameObject, requiredSoft);

        // показать длительность тренировки
        TimeSpan time = new TimeSpan((long) lvl.timeSec * TimeSpan.TicksPerSecond);
        trainTimer.Text = GlobalTimers.GetStringByTimeSpan(time, GlobalTimers.TimeFormat.DD_HH_MM_SS);

        // подписаться на нажатие кнопок диалога
        (cancelButton.GetComponent<DialogButton>()).ButtonPressed += new Action<string>(DialogButtonHandler);
        (trainButton.GetComponent<DialogButton>()).ButtonPressed += new Action<string>(DialogButtonHandler);


        // вычислить параметры отрисовки героя
        _hero3DView = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "Hero3DView").GetComponent<Hero3DView>();
        // The view is parented under the bounds sprite that is also passed as screenRect.
        _hero3DView.transform.parent = hero3DViewBounds.transform;
        _hero3DView.SetContent(_app,
            new Hero3DView.Profile
            {
                screenRect = hero3DViewBounds,
                hero = hero,
                cameraIndex = 1,
                animations = Hero3DView.HeroAnimations.LevelUp,
                useFingerRotation = true,
                layerMask = LayerMask.NameToLayer("Hero3DView2"),
                cameraDepth = 90f,
                useBackground = false,
                useRenderTexture = true
            });

        // получить текущий таймStamp
        _time = Time.realtimeSinceStartup;

        // отобразить idle-анимацию героя
        _heroAnimation = _hero3DView.GetHeroObject().animation;
        // All clips are stopped and only idle1 is enabled at full weight. From then on Update
        // advances it by hand using real time.
        _heroAnimation.Stop();
        AnimationState state = _heroAnimation["idle1"];
        state.enabled = true;
        state.weight = 1.0f;
        state.time = 0f;
    }

    // Обработка клавиатуры
    void Update()
    {
        // Escape is ignored during the tutorial; otherwise it behaves exactly like the Cancel
        // button.
        if (Input.GetKeyUp(KeyCode.Escape) && !_app.coreCtx.isTutorial)
            DialogButtonHandler("Cancel");

        // проигрыватель анимации героя
        float time = Time.realtimeSinceStartup;
        float deltaTime = time - _time;
        _time = time;

        // Only the first enabled state is advanced, and only when real time has moved forward. Its
        // time is not clamped here.
        if (deltaTime > 0f)
            foreach (AnimationState state in _heroAnimation)
            {
                if (!state.enabled)
                    continue;

                state.time += deltaTime;
                break;
            }
    }

    // Получить данные для следующего левела героя
    private ProgressLevelRef GetNextLevel(Hero hero)
    {
        // The entry at index hero.level is used as the next level's data, so hero.level must be a
        // valid index into heroLevelRefs.
        return _app.coreCtx.heroLevelRefs[hero.level];
    }

    // Обработчик событий: нажатие кнопки диалога
    private void DialogButtonHandler(string buttonId)
    {
        // The ids compared here are the strings the DialogButton components send.
        if (buttonId == "Cancel")
        {
            // The dialog closes before subscribers are told about the cancel.
            CloseDialog();
            LangUtils.InvokeEvent(OnCancelButtonTap);
        }
        else if (buttonId == "Train")
        {
            // The level data is fetched again at press time, so the price charged is the one
            // current when the button is pressed.
            ProgressLevelRef lvl = GetNextLevel(_hero);

            // проверить, хватает ли средств на тренировку
            if (StandardDialog.CanBuyDialog(_app, false, lvl.softPrice, "Hero Train"))
            {
                // The handler runs only if CanBuyDialog returns true. It closes the dialog, marks
                // core data for saving, and then passes the soft price to OnTrainButtonTap
                // subscribers.
                CloseDialog();
                _app.saveFlags.Set(SaveManager.SaveType.Core);

                // передать цену подписчику
                LangUtils.InvokeEvent(OnTrainButtonTap, lvl.softPrice);
            }
        }
    }
}
