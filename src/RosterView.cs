/*
 * Builds the hero-related UI widgets: a shop pack card that reports a buy press with its stored
 * price, two clickable hero portraits with selection and flash feedback, a row of revive buttons
 * that lay themselves out and open a revive dialog, and a post-battle XP portrait. The XP portrait
 * is first set up with SetContent from a battle result, then driven by its nested GameAction
 * classes, each of which plays one animation step and calls Finish or Done when its curve or flash
 * ends. The revive buttons share one App, which Initialize passes down; HeroReviveButtons picks a
 * free button for each hero and repositions the active ones whenever one is added or revived.
 */
using System;
using UnityEngine;

public class HeroPackView : MonoBehaviour
{
    /// <summary>
    /// The currency flag and price from the last SetPrice call; BuyPressed reports these. Until
    /// SetPrice runs they are false and 0.
    /// </summary>
    private bool _hard;
    private int _price;

    public event Action<bool, int> BuyButtonPressed;

    private void Start()
    {
        // The handler is hooked up in Start, so a press before Start has run raises nothing.
        UnityUtils.FindChild(gameObject, "BuyButton").GetComponent<ButtonProcessor>().OnButtonPressed += BuyPressed;
    }

    /// <summary>
    /// Picks the credits icon when hard is true, otherwise the cash icon, then shows the price. It
    /// also keeps both values so a later buy press reports exactly what was displayed.
    /// </summary>
    public void SetPrice(bool hard, int price)
    {
        Texture2D texture = null;

        if (hard)
        {
            texture = Resources.Load("UI/Textures/CreditsIcon1") as Texture2D;
        }
        else
        {
            texture = Resources.Load("UI/Textures/CashIcon1") as Texture2D;
        }

        SimpleSprite currency = UnityUtils.FindChild(gameObject, "CurrencyView").GetComponent<SimpleSprite>();
        currency.SetTexture(texture);
        // A full 0..1 UV rect makes the sprite show the whole loaded texture.
        currency.SetUVs(new Rect(0.0f, 0.0f, 1.0f, 1.0f));

        UnityUtils.FindChild(gameObject, "PriceText").GetComponent<SpriteText>().Text =
            price.ToString();

        _hard = hard;
        _price = price;
    }

    public void SetPackName(string packName)
    {
        UnityUtils.FindChild(gameObject, "Title").GetComponent<SpriteText>().Text = packName;
    }

    public void SetHero(HeroShopItem heroItem)
    {
        SimpleSprite hero = UnityUtils.FindChild(gameObject, "HeroView").GetComponent<SimpleSprite>();
        // The texture name from the shop item is added after the "UI/Heroes/" resource folder.
        Texture2D texture = Resources.Load("UI/Heroes/" + heroItem.texture) as Texture2D;
        hero.SetTexture(texture);
        hero.SetUVs(new Rect(0.0f, 0.0f, 1.0f, 1.0f));
    }

    private void BuyPressed()
    {
        LangUtils.InvokeEvent(BuyButtonPressed, _hard, _price);
    }
}

[RequireComponent(typeof(ButtonProcessor))]
public class HeroPortrait : MonoBehaviour
{
    public Transform selectionTransform;
    public int slot;
    /// <summary>
    /// Sent as the payload of PortraitPressed; empty until it is assigned.
    /// </summary>
    public string heroRefID = string.Empty;
    
    /// <summary>
    /// Starts true but does not touch selectionTransform; only assigning selected changes the
    /// visuals.
    /// </summary>
    private bool _selected = true;

    public event Action<string> PortraitPressed;
    public event Action<int> PortraitWithSlotPressed;

    /// <summary>
    /// Selection is shown by scaling selectionTransform to one or to zero rather than disabling it,
    /// so the object stays active while it is invisible.
    /// </summary>
    public bool selected
    {
        get { return _selected; }
        set
        {
            _selected = value;

            if (value)
            {
                selectionTransform.localScale = Vector3.one;
            }
            else
            {
                selectionTransform.localScale = Vector3.zero;
            }
        }
    }

    private void Awake()
    {
        GetComponent<ButtonProcessor>().OnButtonPressed += OnButtonPressed;
    }

    public void Flash()
    {
        GetComponent<ButtonProcessor>().Flash();
    }

    /// <summary>
    /// Returns the button's on-screen size in local units, for example width 100 at localScale.x
    /// 0.5 gives 50.
    /// </summary>
    public Vector2 GetSize()
    {
        return new Vector2(GetComponent<UIButton>().width * transform.localScale.x,
            GetComponent<UIButton>().height * transform.localScale.y);
    }

    /// <summary>
    /// Both events fire on every press: first with the hero id, then with the slot number.
    /// </summary>
    private void OnButtonPressed()
    {
        LangUtils.InvokeEvent(PortraitPressed, heroRefID);
        LangUtils.InvokeEvent(PortraitWithSlotPressed, slot);
    }
}

[RequireComponent(typeof(ButtonProcessor))]
public class HeroPortraitStd : MonoBehaviour
{
    public GameObject selection;
    public Renderer selectionRenderer;
    public SpriteText buttonText;
    public SimpleSprite portrait;

    [HideInInspector]
    public int slot;

    /// <summary>
    /// Tint colours with zero alpha.
    /// </summary>
    private static Color usualColour = new Color(0.0f, 0.0f, 0.0f, 0.0f);
    private static Color highlightingColour = new Color(0.2f, 0.2f, 0.2f, 0.0f);
    private static Color disablingColour = new Color(-0.2f, -0.2f, -0.2f, 0.0f);

    /// <summary>
    /// A flash lasts 1.15 seconds and peaks at a tint of 0.5 on each colour channel.
    /// </summary>
    private static float flashTime = 1.15f;
    private static float maxSaturation = 0.5f;

    private ClassHeroRef _heroRef;
    private float _flashTimeLeft = 0.0f;
    /// <summary>
    /// Starts true, but Awake sets selected to false, so the selection renderer is hidden from the
    /// first frame.
    /// </summary>
    private bool _selected = true;

    public event Action<string> PortraitPressed;
    public event Action<int> PortraitWithSlotPressed;

    public ClassHeroRef heroRef
    {
        get { return _heroRef; }
    }

    public bool selected
    {
        get { return _selected; }
        // Toggles selectionRenderer.enabled, so selectionRenderer must be assigned before Awake
        // assigns this property.
        set
        {
            _selected = value;

            if (value)
            {
                selectionRenderer.enabled = true;
            }
            else
            {
                selectionRenderer.enabled = false;
            }
        }
    }

    /// <summary>
    /// A null heroRef loads the "None" portrait and clears the stored reference. Otherwise the path
    /// is uiTexturesPath + "Heroes/" + texturePortrait + "Std".
    /// </summary>
    public void SetContent(ClassHeroRef heroRef)
    {
        string texturePortrait = heroRef == null ? "None" : heroRef.texturePortrait;
        _heroRef = heroRef;

        Texture2D texture = AssetBundlesUtils.CheckLoadAndInstantiateTexture(
                    App.uiTexturesPath + "Heroes/" + texturePortrait + "Std");
        portrait.SetTexture(texture);
        portrait.SetUVs(new Rect(0.0f, 0.0f, 1.0f, 1.0f));
    }
    
    /// <summary>
    /// Shows a fixed "stuff" texture without changing _heroRef, so a press still reports the
    /// previously set hero.
    /// </summary>
    public void SetContentStuff()
    {
        Texture2D texture = AssetBundlesUtils.CheckLoadAndInstantiateTexture(App.uiTexturesPath + "Heroes/stuff");
        
        portrait.SetTexture(texture);
        portrait.SetUVs(new Rect(0f, 0f, 1f, 1f));
    }

    public void SetText(string text)
    {
        buttonText.Text = text;
    }

    public Vector2 GetSize()
    {
        return new Vector2(GetComponent<UIButton>().width * transform.localScale.x,
            GetComponent<UIButton>().height * transform.localScale.y);
    }

    private void Awake()
    {
        GetComponent<ButtonProcessor>().OnButtonPressed += OnButtonPressed;
        selected = false;
    }

    private void OnButtonPressed()
    {
        // With no hero set, listeners get an empty string instead of null.
        LangUtils.InvokeEvent(PortraitPressed, _heroRef == null ? string.Empty : _heroRef.id);
        LangUtils.InvokeEvent(PortraitWithSlotPressed, slot);
    }

    /// <summary>
    /// Only restarts the countdown; Update animates the tint, so calling Flash during a flash
    /// starts it again from the beginning.
    /// </summary>
    public void Flash()
    {
        _flashTimeLeft = flashTime;
    }

    private void Update()
    {
        if (_flashTimeLeft > 0)
        {
            _flashTimeLeft -= Time.deltaTime;

            // The tint follows half a sine wave over the remaining fraction. At 1.15 s left the
            // fraction is 1 and the value is 0, at 0.575 s left it peaks at 0.5, and as the
            // countdown nears 0 it falls back to 0.
            float colorValue = Mathf.Sin((_flashTimeLeft / flashTime) * Mathf.PI) * maxSaturation;
            Color colorTint = new Color(colorValue, colorValue, colorValue, 0.0f);
            portrait.renderer.material.SetColor("_TintColor", colorTint);

            // The last frame can overshoot below zero and leave a small non-zero tint, so the tint
            // is forced back to black here.
            if (_flashTimeLeft < 0)
            {
                portrait.renderer.material.SetColor("_TintColor", new Color(0.0f, 0.0f, 0.0f, 0.0f));
            }
        }
    }
}

public class HeroReviveButton : MonoBehaviour
{
    public UIButton Button = null;
    /// <summary>
    /// Set by HeroReviveButtons.Initialize so the container can reposition its buttons after a
    /// revive.
    /// </summary>
    public Action UpdateButtonsEvent;

    /// <summary>
    /// The callback passed to Activate, invoked with the hero, price and currency once the dialog
    /// reports a revive.
    /// </summary>
    private event Action<Hero, int, string> _resurrectAction;

    private App _app;

    private Hero _hero;

    private HeroPortraitStd _portrait;

    private bool _active;

    public bool Active
    {
        get { return _active; }
    }

    public void Initialize(App app)
    {
        _app = app;
    }

    /// <summary>
    /// Also clears the portrait's selection, so showing or hiding the button always leaves it
    /// unselected.
    /// </summary>
    public void SetVisible(bool visible)
    {
        UnityUtils.SetVisible(gameObject, visible);
        _portrait.selected = false;
    }

    /// <summary>
    /// Marks the button as used and shows the hero's portrait. It does not change visibility; the
    /// caller does that.
    /// </summary>
    public void Activate(Hero hero, Action<Hero, int, string> resurrectAction)
    {
        _active = true;
        _hero = hero;
        _portrait.SetContent(hero.GetHeroRef());
        _resurrectAction = resurrectAction;
    }

    /// <summary>
    /// The portrait prefab is created as a child at zero offset and unit scale. This must happen
    /// before Deactivate, because Deactivate calls SetVisible, which uses _portrait.
    /// </summary>
    private void Awake()
    {
        GameObject obj;
        Transform transf;

        obj = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "HeroesPortraits/HeroPortrait");
        _portrait = obj.GetComponent<HeroPortraitStd>();
        transf = obj.GetComponent<Transform>();
        transf.parent = transform;
        transf.localPosition = Vector3.zero;
        transf.localScale = Vector3.one;
        
        // The portrait and the separate Button both open the same revive dialog.
        _portrait.GetComponent<ButtonProcessor>().OnButtonPressed += OnPressed;
        Button.GetComponent<ButtonProcessor>().OnButtonPressed += OnPressed;

        Deactivate();
    }

    public void Deactivate()
    {
        SetVisible(false);
        _active = false;
    }

    private void OnDestroy()
    {
        _portrait = null;
        _hero = null;
        _app = null;
    }

    private void OnPressed()
    {
        // The dialog opens only when no other dialog is queued; otherwise the press is ignored.
        // Initialize must have supplied _app before the first press.
        if (_app.dialogsQueue.IsEmpty())
        {
            HeroReviveDialog.ShowDialog(_app, _hero, OnRevive);
        }
    }

    /// <summary>
    /// Frees the button before raising the events, so UpdateButtons already leaves it out when it
    /// lays out the rest.
    /// </summary>
    private void OnRevive(int price, string currency)
    {
        Deactivate();
        LangUtils.InvokeEvent(UpdateButtonsEvent);
        LangUtils.InvokeEvent<Hero, int, string>(_resurrectAction, _hero, price, currency);
    }
}

public class HeroReviveButtons : MonoBehaviour
{
    public HeroReviveButton[] buttons;

    /// <summary>
    /// The visibility last requested with SetVisibleAll, applied to buttons that are activated
    /// later.
    /// </summary>
    private bool _buttonsVisible = true;

    public void Initialize(App app)
    {
        foreach (HeroReviveButton button in buttons)
        {
            button.Initialize(app);
            button.UpdateButtonsEvent += OnUpdateButtons;
        }
    }

    /// <summary>
    /// Uses the first inactive button in array order. When every button is already active, the hero
    /// is not shown at all.
    /// </summary>
    public void Add(Hero hero, Action<Hero, int, string> resurrectAction)
    {
        foreach (HeroReviveButton button in buttons)
        {
            if (!button.Active)
            {
                button.Activate(hero, resurrectAction);
                button.SetVisible(_buttonsVisible);
                UpdateButtons();
                break;
            }
        }
    }

    /// <summary>
    /// Active buttons are placed left of each other in array order, 205 units apart, starting at x
    /// = -300. With three active buttons they sit at -300, -505 and -710. Inactive buttons keep
    /// their position, and y and z are never changed.
    /// </summary>
    private void UpdateButtons()
    {
        int num = 0;
        foreach (HeroReviveButton button in buttons)
        {
            if (button.Active)
            {
                Vector3 position = button.transform.localPosition;

                float zoomX = -300f - (num * 205f);
                
                button.transform.localPosition = new Vector3(zoomX, position.y, position.z);
                ++num;
            }
        }
    }

    /// <summary>
    /// Only active buttons are shown or hidden. Inactive ones stay hidden, and the stored flag
    /// covers any button that is added later.
    /// </summary>
    public void SetVisibleAll(bool visible)
    {
        foreach (HeroReviveButton button in buttons)
        {
            if (button.Active)
            {
                button.SetVisible(visible);
            }
        }
        _buttonsVisible = visible;
    }

    /// <summary>
    /// Deactivate hides each button and frees it. No layout update follows, since no active buttons
    /// remain.
    /// </summary>
    public void DeactivateAll()
    {
        foreach (HeroReviveButton button in buttons)
        {
            if (button.Active)
            {
                button.Deactivate();
            }
        }
    }

    private void OnUpdateButtons()
    {
        UpdateButtons();
    }
}

public class HeroXpPortrait : MonoBehaviour
{
    public SpriteText leftLevelText;
    public SpriteText rightLevelText;

    public GameObject leftLevelPlate;
    public GameObject rightLevelPlate;

    public SpriteText messageText;

    public Transform portraitOffset;

    public GameObject deadSymbol;
    public GameObject darkOvelay;

    public UIAnimationCurves appearCurves;
    public UIAnimationCurves appearXpCurves;

    public SpriteText xpLabel;
    public UIProgressBar xpProgressBar;

    public HeroPortraitStd portrait;

    private HeroBattleResult _result;

    private App _app;

    /// <summary>
    /// The shared portrait prefab is placed under portraitOffset and its sprite is resized to 195
    /// by 195.
    /// </summary>
    private void Awake()
    {
        GameObject obj;

        obj = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "HeroesPortraits/HeroPortrait");
        obj.transform.parent = portraitOffset;
        obj.transform.localPosition = Vector3.zero;
        portrait = obj.GetComponent<HeroPortraitStd>();
        portrait.portrait.SetSize(195, 195);
    }

    /// <summary>
    /// Hides every indicator first, then shows only those that match the result. A null result or a
    /// dead hero leaves just the portrait; Action_AnimateDeath shows the death visuals later.
    /// </summary>
    public void SetContent(App app, ClassHeroRef heroRef, HeroBattleResult result)
    {
        _app = app;
        _result = result;
    
        portrait.SetContent(heroRef);

        UnityUtils.SetVisible(deadSymbol, false);
        UnityUtils.SetVisible(darkOvelay, false);

        UnityUtils.SetVisible(leftLevelPlate, false);

        UnityUtils.SetVisible(xpLabel.gameObject, false);
        UnityUtils.SetVisible(xpProgressBar.gameObject, false);

        UnityUtils.SetVisible(messageText.gameObject, false);
        UnityUtils.SetVisible(rightLevelPlate, false);

        if (result == null)
        {
            return;
        }

        if (result.dead)
        {
            return;
        }

        // When training was already needed before the battle, the final state is shown at once:
        // old level on the left, old level + 1 on the right, the message and the dark overlay.
        if (result.oldTrainingState == Hero.TrainingState.NEED)
        {
            messageText.Text = Zenmetor.Localization.Strings.GetString("IDS_NEED_TRAINING_LABEL");

            rightLevelText.Text = (result.oldLevel + 1).ToString();
            leftLevelText.Text = result.oldLevel.ToString();

            UnityUtils.SetVisible(messageText.gameObject, true);
            UnityUtils.SetVisible(rightLevelPlate, true);
            UnityUtils.SetVisible(leftLevelPlate, true);
            UnityUtils.SetVisible(darkOvelay, true);
        }
        else
        {
            // Otherwise only the right plate with the old level is shown, plus a maximum-level
            // message when that flag is set. Action_AnimateTrainingAvailable can move to the
            // two-plate layout later.
            if (result.oldMaximumLevel)
            {
                messageText.Text = Zenmetor.Localization.Strings.GetString("IDS_HERO_MAXIMUM_LEVEL_LABEL");
                UnityUtils.SetVisible(messageText.gameObject, true);
            }

            UnityUtils.SetVisible(rightLevelPlate, true);

            rightLevelText.Text = result.oldLevel.ToString();
        }
    }
    
    /// <summary>
    /// The constructor samples the curves at time 0, so the portrait sits in its starting pose from
    /// the moment the action is created, before it is started.
    /// </summary>
    public class Action_AnimatePortraitAppear : GameAction
    {
        private HeroXpPortrait _portrait;
        
        public Action_AnimatePortraitAppear(HeroXpPortrait portrait)
        {
            _portrait = portrait;

            _portrait.appearCurves.CollectElements();
            _portrait.appearCurves.Sample(0.0f);
        }
        
        public override void Start()
        {
            base.Start();

            _portrait.appearCurves.OnFinish += OnFinished;
            _portrait.appearCurves.Play();
        }

        /// <summary>
        /// Unsubscribes before Finish, so a replay of the same curves does not finish this action
        /// again.
        /// </summary>
        private void OnFinished()
        {
            _portrait.appearCurves.OnFinish -= OnFinished;
            Finish();
        }
    }

    /// <summary>
    /// Shows the XP bar at the hero's old progress ratio, then plays the XP appear curves. When
    /// they end, it shows an empty XP label that Action_AnimateXpFill fills in later.
    /// </summary>
    public class Action_AnimateXpAppear : GameAction
    {
        private HeroXpPortrait _portrait;
        private HeroBattleResult _result;

        public Action_AnimateXpAppear(HeroXpPortrait portrait, HeroBattleResult result)
        {
            _portrait = portrait;
            _result = result;
        }

        public override void Start()
        {
            base.Start();

            UnityUtils.SetVisible(_portrait.xpProgressBar.gameObject, true);
            _portrait.xpProgressBar.Value = _result.oldDeltaXP / _result.oldNextLevelDeltaXP;

            _portrait.appearXpCurves.CollectElements();
            _portrait.appearXpCurves.OnFinish += OnFinished;
            _portrait.appearXpCurves.Play();
        }

        private void OnFinished()
        {
            _portrait.appearXpCurves.OnFinish -= OnFinished;

            UnityUtils.SetVisible(_portrait.xpLabel.gameObject, true);
            _portrait.xpLabel.Text = string.Empty;

            Finish();
        }
    }

    /// <summary>
    /// Counts XP up over time and moves the bar and the "+XP" label together. It calls Done when
    /// the counted value reaches its target.
    /// </summary>
    public class Action_AnimateXpFill : CraftingDialog.Action_Updatable
    {
        private HeroXpPortrait _portrait;
        private HeroBattleResult _result;

        private string _addXPFormat;

        private float _speed;
        private float _currentValue;
        private float _receivedValue;

        public Action_AnimateXpFill(App app, HeroXpPortrait portrait, HeroBattleResult result) : base(app)
        {
            _addXPFormat = Zenmetor.Localization.Strings.GetString("IDS_ADD_XP_LABEL");
            _portrait = portrait;
            _result = result;
        }

        public override void Start()
        {
            base.Start();

            _currentValue = 0;
            _receivedValue = _result.receivedXP;
            // Only the XP needed to reach the next level is animated. For example, with oldDeltaXP
            // 80, oldNextLevelDeltaXP 100 and receivedXP 50, the target becomes 20, and the bar
            // moves from 0.8 to 1.0.
            if (_receivedValue + _result.oldDeltaXP > _result.oldNextLevelDeltaXP)
            {
                _receivedValue = _result.oldNextLevelDeltaXP - _result.oldDeltaXP;
            }

            // The speed is twice the level span per second, so a full bar takes about half a
            // second. In the example above the speed is 200 XP/s, so the 20 XP take about 0.1 s.
            if (_result.oldNextLevelDeltaXP > 0)
            {
                _speed = _result.oldNextLevelDeltaXP * 2;
            }
            else
            {
                _speed = 10f;
            }
        }

        protected override void OnUpdate()
        {
            _currentValue += _deltaTime * _speed;
            // The value is clamped so that the label and the bar never go past the target on the
            // last frame.
            if (_currentValue > _receivedValue)
            {
                _currentValue = _receivedValue;
            }

            _portrait.xpLabel.Text = string.Format(_addXPFormat, Mathf.RoundToInt(_currentValue));
            _portrait.xpProgressBar.Value = (_result.oldDeltaXP + _currentValue) / _result.oldNextLevelDeltaXP;

            if (_currentValue >= _receivedValue)
            {
                Done();
            }
        }
    }

    /// <summary>
    /// Scales the XP bar away instead of moving it, and fades it out by replacing the component's
    /// alpha curve with a mirrored copy.
    /// </summary>
    public class Action_AnimateXpProgressDisappear : GameAction
    {
        private HeroXpPortrait _portrait;

        private UIAnimationCurves _curves;

        public Action_AnimateXpProgressDisappear(HeroXpPortrait portrait)
        {
            _portrait = portrait;
            _curves = _portrait.xpProgressBar.GetComponent<UIAnimationCurves>();
        }

        public override void Start()
        {
            base.Start();

            _curves.AnimateScaleX = true;
            _curves.AnimateScaleY = true;
            _curves.AnimatePositionY = false;

            AnimationCurve curveShow = new AnimationCurve();
            foreach (Keyframe keyframe in _curves.ColorA.keys)
            {
                // Keyframe is a struct, so changing the copy leaves the original curve unchanged.
                // A value v becomes 1 - v, so a fade-in curve plays as a fade-out.
                Keyframe keyframeShow = keyframe;
                keyframeShow.value = 1.0f - keyframeShow.value;
                curveShow.AddKey(keyframeShow);
            }
            _curves.ColorA = curveShow;

            _curves.OnFinish += OnFinished;
            _curves.Play();
        }

        private void OnFinished()
        {
            _curves.OnFinish -= OnFinished;
            Finish();
        }
    }

    /// <summary>
    /// Flashes the XP bar and the portrait together while the XP label fades out. The action ends
    /// when the bar's flash ends; the portrait flash has no finish handler.
    /// </summary>
    public class Action_AnimateXpComplete : CraftingDialog.Action_Updatable
    {
        private HeroXpPortrait _portrait;

        private TintColorFlash _flashProgress = new TintColorFlash();
        private TintColorFlash _flashPortrait = new TintColorFlash();

        public Action_AnimateXpComplete(App app, HeroXpPortrait portrait) : base(app)
        {
            _portrait = portrait;
        }

        public override void Start()
        {
            base.Start();

            _flashProgress.OnFinish += OnFinished;
            _flashProgress.Start(_app, _portrait.xpProgressBar.gameObject);
            _flashPortrait.Start(_app, _portrait.portrait.portrait.gameObject);
        }

        protected override void OnUpdate()
        {
            _flashProgress.Update();
            _flashPortrait.Update();

            Color color = Color.white;
            // The label's alpha falls linearly over the first half second of the action. At _time
            // 0.25 it is 0.5, and from 0.5 s on it stays at 0.
            float alpha = 1f - _time / 0.5f;
            if (alpha < 0) alpha = 0;
            color.a = alpha;
            _portrait.xpLabel.SetColor(color);
        }

        private void OnFinished()
        {
            UnityUtils.SetVisible(_portrait.xpLabel.gameObject, false);
            _flashProgress.OnFinish -= OnFinished;
            Done();
        }
    }

    public class Action_AnimateDeath : GameAction
    {
        private HeroXpPortrait _portrait;
        
        private UIAnimationCurves _deathAppear;

        public Action_AnimateDeath(HeroXpPortrait portrait)
        {
            _portrait = portrait;
        }

        public override void Start()
        {
            base.Start();

            // The dark overlay and the death symbol animate at the same time, but only the death
            // symbol's curve ends the action.
            UnityUtils.SetVisible(_portrait.darkOvelay, true);
            UIAnimationCurves darkOverlayCurves = _portrait.darkOvelay.GetComponent<UIAnimationCurves>();
            darkOverlayCurves.CollectElements();
            darkOverlayCurves.Play();
            
            UnityUtils.SetVisible(_portrait.deadSymbol, true);
            _deathAppear = _portrait.deadSymbol.GetComponent<UIAnimationCurves>();
            _deathAppear.OnFinish += OnFinished;
            _deathAppear.CollectElements();
            _deathAppear.Play();
        }

        private void OnFinished()
        {
            _deathAppear.OnFinish -= OnFinished;
            Finish();
        }

    }

    /// <summary>
    /// Runs in two phases. First the right level plate plays its curve without its fade; then the
    /// plates switch to old level and old level + 1, and the message, left plate and overlay
    /// animate in together.
    /// </summary>
    public class Action_AnimateTrainingAvailable : GameAction
    {
        private HeroXpPortrait _portrait;
        private HeroBattleResult _result;

        private UIAnimationCurves _masterCurve;
        private UIAnimationCurves _rightLevelMove;

        public Action_AnimateTrainingAvailable(HeroXpPortrait portrait, HeroBattleResult result)
        {
            _portrait = portrait;
            _result = result;
        }

        public override void Start()
        {
            base.Start();

            _rightLevelMove = _portrait.rightLevelPlate.GetComponent<UIAnimationCurves>();
            // The alpha animation is turned off for the first play, so the plate only moves.
            _rightLevelMove.AnimateColorA = false;
            _rightLevelMove.OnFinish += OnFinishLevelMove;
            _rightLevelMove.Play();
        }

        private void OnFinishLevelMove()
        {
            UnityUtils.SetVisible(_portrait.xpLabel.gameObject, false);

            _portrait.rightLevelText.Text = (_result.oldLevel + 1).ToString();
            _portrait.leftLevelText.Text = _result.oldLevel.ToString();

            // The plate is put back at the origin after its move, and the second play animates
            // only its alpha, because the X position animation is switched off.
            _portrait.rightLevelPlate.transform.localPosition = Vector3.zero;

            _rightLevelMove.OnFinish -= OnFinishLevelMove;
            _rightLevelMove.AnimatePositionX = false;
            _rightLevelMove.AnimateColorA = true;
            _rightLevelMove.CollectElements();
            _rightLevelMove.Play();
            
            UnityUtils.SetVisible(_portrait.leftLevelPlate, true);
            UIAnimationCurves levelCurves = _portrait.leftLevelPlate.GetComponentInChildren<UIAnimationCurves>();
            levelCurves.CollectElements();
            levelCurves.Play();

            UnityUtils.SetVisible(_portrait.messageText.gameObject, true);
            _portrait.messageText.Text = Zenmetor.Localization.Strings.GetString("IDS_NEED_TRAINING_LABEL");
            _masterCurve = _portrait.messageText.GetComponent<UIAnimationCurves>();
            _masterCurve.CollectElements();
            _masterCurve.Play();

            UnityUtils.SetVisible(_portrait.darkOvelay, true);
            UIAnimationCurves darkOverlayCurves = _portrait.darkOvelay.GetComponent<UIAnimationCurves>();
            darkOverlayCurves.CollectElements();
            darkOverlayCurves.Play();

            // The action ends only when the training message's curve finishes; the other curves
            // started above are not waited on.
            _masterCurve.OnFinish += OnFinished;
        }

        private void OnFinished()
        {
            _masterCurve.OnFinish -= OnFinished;
            Finish();
        }
    }
}
