using UnityEngine;
using System;


// Диалог повышения уровня героя
public class HeroLevelUpDialog : AbstractDialog
{
    // событие_1: кнопка "Collect" нажата
    public event Action OnCollectButtonTap;
    // событие_2: кнопка "Добавить очко" нажата
    public event Action OnAddPointButtonTap;

    public SimpleSprite hero3DViewBounds;
    public GameObject portraitGroup;
    public GameObject modalOverlay;

    public SpriteText skillPointsText;
    public SpriteText partyLevelText;
    public SpriteText doublePointsPriceText;
    public SpriteText heroClassText;

    public UIButton collectButton;
    public UIButton skillPointsButton;

    public UIAnimationCurves curvesBackground;
    public UIAnimationCurves curvesPortraitGroup;
    public UIAnimationCurves curvesLevelUpIn;
    public UIAnimationCurves curvesLevelUpOut;
    public UIAnimationCurves curvesSkillPointsIn;
    public UIAnimationCurves curvesCollectButton;
    public UIAnimationCurves curvesAddPointButton;

    private Hero _hero;

    // 3д-вид героя
    private Hero3DView _hero3DView;

    // Анимация, которая сейчас проигрывается
    private Animation _heroAnimation;

    // Анимация героя на паузе?
    private bool _pauseHero;

    // последний таймStamp
    private float _time;

    // Фабричный метод
    public static HeroLevelUpDialog ShowDialog(App app, Hero hero)
    {
        // создать и вернуть диалог
        HeroLevelUpDialog dialog = ShowDialog(app, "HeroLevelUpDialog") as HeroLevelUpDialog;

        // заполнить
        dialog.Initialize(hero);

        // вернуть
        return dialog;
    }

    // вернуть префаб
    protected override string GetPrefabName()
    {
        return "HeroLevelUpDialog";
    }

    // заполнить содержимое
    private void Initialize(Hero hero)
    {
        // проставить значения в текстах

        heroClassText.Text = Reference.Find<ClassHeroRef>(hero.refId).name;

        doublePointsPriceText.Text = _app.conf.heroes.levelUpSkillPointPrice.ToString();

        string fmt = Zenmetor.Localization.Strings.GetString("IDS_HERO_LEVEL_UP_DIALOG_PARTY_LEVEL");
        // The displayed party level is one above coreCtx.partyLevel, so a stored 4 shows as 5.
        partyLevelText.Text = string.Format(fmt, _app.coreCtx.partyLevel + 1);

        skillPointsText.Text = Zenmetor.Localization.Strings.GetString("IDS_HERO_LEVEL_UP_DIALOG_ADD_POINT_OFFER");
        _hero = hero;
        // Hero animation stays frozen until the intro sequence unpauses it after its half-second
        // delay, so the level-up pose plays in step with the panel.
        _pauseHero = true;

        // подписаться на нажатие кнопок диалога
        (collectButton.GetComponent<DialogButton>()).ButtonPressed += new Action<string>(DialogButtonHandler);
        (skillPointsButton.GetComponent<DialogButton>()).ButtonPressed += new Action<string>(DialogButtonHandler);

        // вычислить параметры отрисовки героя
        _hero3DView = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "Hero3DView").GetComponent<Hero3DView>();
        _hero3DView.transform.parent = transform;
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

        // Подготовить анимацию левел-апа героя
        _heroAnimation = _hero3DView.GetHeroObject().animation;
        // Stop clears any state the view started, so only the state enabled below advances in
        // Update.
        _heroAnimation.Stop();
            AnimationState state = _heroAnimation["level_up"];
            // Not every model has a "level_up" clip; "attack1" is the fallback, and if both are
            // missing the next line throws.
            if (state == null)
                state = _heroAnimation["attack1"];
            state.enabled = true;
            state.weight = 1.0f;
            state.time = 0f;

        // NOTE: дополнительная проверка, что окошко уже показалось игроку - нужна для того, чтобы из-за иных попапов
        // окно левел-апа не обрабатывало сообщения о закрытии попапов, хотя самого окна уже нет на экране
        _app.levelUpShown = true;

        // собрать и запустить анимационную последовательность
        BuildAnimationSequenceIn();
    }


    // Обработка клавиатуры
    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            // кнопка "назад" не обрабатывается
        }


        // проигрыватель анимации героя
        float time = Time.realtimeSinceStartup;
        // Real time rather than Time.deltaTime, so the hero keeps animating even when the game
        // time scale is paused or slowed.
        float deltaTime = time - _time;
        _time = time;

        // While paused, timestamps still advance, so unpausing does not jump the clip by the whole
        // waiting time.
        if (deltaTime > 0f && !_pauseHero)
            foreach (AnimationState state in _heroAnimation)
            {
                // Only the first enabled state is advanced; the break below stops after one, so at
                // most one clip plays at a time.
                if (!state.enabled)
                    continue;

                state.time += deltaTime;
                // Non-idle clips play once and then hold their last frame disabled; "idle1" is
                // allowed to run past its length.
                if (state.time >= state.length && state.name != "idle1")
                {
                    state.time = state.length;
                    state.enabled = false;
                    state.weight = 0f;
                }
                break;
            }
    }

    // Обработчик событий: нажатие кнопки диалога
    private void DialogButtonHandler(string buttonId)
    {
        // диалог больше не считается показанным
        _app.levelUpShown = false;

        if (buttonId == "Collect")
        {
            _app.saveFlags.Set(SaveManager.SaveType.Core);
            LangUtils.InvokeEvent(OnCollectButtonTap);
            BuildAnimationSequenceOut();
        }
        else if (buttonId == "SkillPoints")
        {
            int price = _app.conf.heroes.levelUpSkillPointPrice;
            // Purchase is in hard currency; if the player cannot pay, nothing changes and the
            // dialog stays open for "Collect".
            if (StandardDialog.CanBuyDialog(_app, true, price, "Skill Points"))
            {
                // Save is flagged before the extra point is granted and the out animation begins.
                _app.saveFlags.Set(SaveManager.SaveType.Core);

                // деактивировать кнопку
                skillPointsButton.GetComponent<ButtonProcessor>().SetDisabled();

                // затемнить тексты и спрайты кнопки, чтобы показать, что она неактивна
                SpriteText[] texts = skillPointsButton.GetComponentsInChildren<SpriteText>();
                foreach (SpriteText o in texts)
                    o.SetColor(o.Color * 0.7f);

                PackedSprite[] sprites = skillPointsButton.GetComponentsInChildren<PackedSprite>();
                foreach (PackedSprite o in sprites)
                    o.SetColor(o.Color * 0.7f);

                // Only one extra point per dialog: the button is disabled above and the dialog
                // then starts closing.
                _hero.bonusSkillPoints += 1;
                GameAnalytics.LogFlurry_CURRENCY_SINK(GameAnalytics.SINK.DoubleSkillsPoint, true, price, _hero.refId);
                LangUtils.InvokeEvent(OnAddPointButtonTap);

                BuildAnimationSequenceOut();
            }
        }
    }

    // Наполняет и запускает анимационную последовательность
    private void BuildAnimationSequenceIn()
    {
        curvesBackground.CollectElements();
        curvesBackground.SetRelativeTime(0f);

        curvesPortraitGroup.CollectElements();
        curvesPortraitGroup.SetRelativeTime(0f);

        curvesLevelUpIn.CollectElements();
        curvesLevelUpIn.SetRelativeTime(0f);

        curvesSkillPointsIn.CollectElements();
        curvesSkillPointsIn.SetRelativeTime(0f);

        curvesCollectButton.CollectElements();
        curvesCollectButton.SetRelativeTime(0f);

        curvesAddPointButton.CollectElements();
        curvesAddPointButton.SetRelativeTime(0f);


        // Анимация запускается в следующем порядке:
            // 1. Показ модального оверлея, блокирующего нажатия
            // 2. Звук левел-апа
            // 3. Фон
            // 4. Портретная группа
            // 5. Параллельно
            //      5.1. Панель левел-апа
            //      5.2. Последовательно
            //          5.2.1. Пауза, затем запуск анимации героя
            //          5.2.2. Кнопки "Collect" и "добавить очко" - каждая со случайной задержкой
            //          5.2.3. Панель очков умений
            // 6. Скрытие модального оверлея

        var a = new ActionSequence();

        // Overlay goes up first so no button can be pressed while elements are still flying in.
        a.Add(new Action_CallCompleteOnTerminate(() => {
            UnityUtils.SetVisible(modalOverlay, true);
        }));

        a.Add(new Action_CallCompleteOnTerminate(() => 
        {
            SoundManager.PlaySound("LevelUp");
        }));

        a.Add(new Action_RealtimeCurves(curvesBackground));
        a.Add(new Action_RealtimeCurves(curvesPortraitGroup));

        a.Add(new ActionAccord(
            new Action_RealtimeCurves(curvesLevelUpIn),
            new ActionSequence(
                new Action_RealtimeDelay(_app, 0.5f),
                new Action_CallCompleteOnTerminate(() => { _pauseHero = false; }),
                new ActionAccord(

                    new ActionSequence(
                        new Action_RealtimeDelay(_app, UnityEngine.Random.Range(0f, 0.2f)),
                        new Action_RealtimeCurves(curvesCollectButton)

                    ),
                    new ActionSequence(
                        new Action_RealtimeDelay(_app, UnityEngine.Random.Range(0f, 0.2f)),
                        new Action_RealtimeCurves(curvesAddPointButton)

                    )

                ),
                new Action_RealtimeCurves(curvesSkillPointsIn)
            )
        ));

        // Overlay is removed only after every curve, including both randomly delayed buttons, has
        // finished.
        a.Add(new Action_CallCompleteOnTerminate(() => {
            UnityUtils.SetVisible(modalOverlay, false);
        }));

        a.Start();
    }

    // Наполняет и запускает анимационную последовательность
    private void BuildAnimationSequenceOut()
    {
        // Only the level-up exit curve needs collecting here; the other curves were collected on
        // the way in and now play backwards with -1.
        curvesLevelUpOut.CollectElements();

        // Анимация запускается в следующем порядке:
        // 1. Показ модального оверлея, блокирующего нажатия
        // 2. Параллельно
        //      2.1. Панель очков умений - обратно
        //      2.2. Уход панели левел-апа
        //      2.3. Кнопка "Collect" - обратно, со случайной задержкой
        //      2.4. Кнопка "добавить очко" - обратно, со случайной задержкой
        //      2.5. Фон и портретная группа - обратно
        // 3. Скрытие модального оверлея, закрытие диалога

        var a = new ActionSequence();

        a.Add(new Action_CallCompleteOnTerminate(() => {
            UnityUtils.SetVisible(modalOverlay, true);
        }));


        a.Add(new ActionAccord(
            new ActionSequence(
                new ActionAccord(
                    new Action_RealtimeCurves(curvesSkillPointsIn, -1),
                    new Action_RealtimeCurves(curvesLevelUpOut),

                    new ActionSequence(
                        new Action_RealtimeDelay(_app, UnityEngine.Random.Range(0f, 0.2f)),
                        new Action_RealtimeCurves(curvesCollectButton, -1)

                    ),
                    new ActionSequence(
                        new Action_RealtimeDelay(_app, UnityEngine.Random.Range(0f, 0.2f)),
                        new Action_RealtimeCurves(curvesAddPointButton, -1)

                    ),

                    new Action_RealtimeCurves(curvesBackground, -1),
                    new Action_RealtimeCurves(curvesPortraitGroup, -1)


                )
            )
        ));

        // Dialog closes only after all exit curves finish, so subscribers to the tap events run
        // while it is still visible.
        a.Add(new Action_CallCompleteOnTerminate(() => {
            UnityUtils.SetVisible(modalOverlay, false);
            CloseDialog();
        }));

        a.Start();
    }
}
