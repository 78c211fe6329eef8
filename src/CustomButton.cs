/*
 * Reusable prefab button. Its size and colour choose both its dimensions and the sprite animation
 * it plays, and it adds a press highlight, a flash after each press, an optional blinking shader
 * and an enabled state. CreateButton instantiates and configures the prefab. Awake routes
 * ButtonProcessor presses to HandleButtonPressed, which flashes and raises OnButtonPressed and
 * then OnIdButtonPressed with the id, but only while enabled. Blinking and the flash share the
 * view's material: a flash stops blinking, and Update restores blinking, the normal tint or the
 * disabled tint when the flash ends.
 */
using System;

using UnityEngine;
using Zenmetor.Localization;


public class CustomButton : MonoBehaviour
{
    public event Action OnButtonPressed;
    public event Action<string> OnIdButtonPressed;

	public PackedSprite view;
    private Size _size = Size.small;
    private Colour _colour;
    public SpriteText title;
    private DialogButton _dialogButton;
    private float _flashTimeLeft;	
	
	/// <summary>
	/// Both properties look the component up on each access.
	/// </summary>
	public UIButton uiButton { get { return GetComponent<UIButton>(); } }
	public ButtonProcessor button { get { return GetComponent<ButtonProcessor>(); } }

    private bool _blinking;

    public string id = String.Empty;

    public static CustomButton CreateButton(Size size, Colour colour, string localizedTitle, string id)
    {
        return CreateButton(size, colour, localizedTitle, id, false);
    }

    /// <summary>
    /// Size and colour go straight into the fields so UpdateView runs once here. Blinking is set
    /// last through its setter, so the blink shader starts right away if the button is enabled.
    /// </summary>
    public static CustomButton CreateButton(Size size, Colour colour, string localizedTitle, string id, bool blinking)
    {
        GameObject go = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "CustomButton");
        CustomButton instance = go.GetComponent<CustomButton>();
        instance._size = size;
        instance._colour = colour;
        instance.SetText(localizedTitle);
        instance.id = id;
        instance.UpdateView();
        instance.blinking = blinking;
        return instance;
    }

    public void SetText(string localizedText)
    {
        this.title.Text = localizedText;
    }

    public void SetText(string localizedText, float size)
    {
        this.title.Text = localizedText;
        this.title.SetCharacterSize(size);
    }

    #region size&colour
    public Size size
    {
        get
        {
            return _size;
        }
        set
        {
            // Only the preset kind is compared, so reassigning the same preset does not redraw.
            if (_size.GetStdSize() != value.GetStdSize())
            {
                _size = value;
                UpdateView();
            }
        }
    }

    public Colour colour
    {
        get
        {
            return _colour;
        }
        set
        {
            if (_colour != value)
            {
                _colour = value;
                UpdateView();
            }
        }
    }

    private void UpdateView()
    {
        uiButton.width = _size.width;
        uiButton.height = _size.height;
        view.width = _size.width;
        view.height = _size.height;
        // Size.wide with Colour.RED gives the animation name "WIDE_RED".
        string ANIM_NAME = _size.GetStdSize() + "_" + _colour.ToString();
        if (view.GetAnim(ANIM_NAME) != null)
        {
            view.PlayAnim(ANIM_NAME);
        }
        else
        {
            // A missing animation falls back to green and small through the setters. Each setter
            // only redraws when its value changes, so once the fallback values are in place the
            // calls stop.
            this.colour = Colour.GREEN;
            this.size = Size.small;
        }
    }

    public enum Colour
    {
        UNDEFINED,
        RED,
        BLACK,
        SEA,
        GREEN,
        GREY
    }

    /// <summary>
    /// The constructor is private, so a Size is one of the three presets below, or the default with
    /// UNDEFINED and zero dimensions.
    /// </summary>
    public struct Size
    {
        private StdSize _stdSize;
        private float _width;
        private float _height;

        private Size(float width, float height, StdSize stdSize)
        {
            this._width = width;
            this._height = height;
            this._stdSize = stdSize;
        }

        public string GetStdSize()
        {
            return this._stdSize.ToString();
        }

        private enum StdSize
        {
            UNDEFINED,
            SMALL,
            WIDE,
            LARGE
        }

        public float width
        {
            get { return _width; }
        }

        public float height
        {
            get { return _height; }
        }

        /// <summary>
        /// Small is 246 by 113, wide is 378 by 113, and large is 363 by 192.
        /// </summary>
        public static Size small
        {
            get
            {
                return new Size(246, 113, StdSize.SMALL);
            }
        }

        public static Size wide
        {
            get
            {
                return new Size(378, 113, StdSize.WIDE);
            }
        }

        public static Size large
        {
            get
            {
                return new Size(363, 192, StdSize.LARGE);
            }
        }
    }
    #endregion
    #region interaction
    /// <summary>
    /// A flash lasts 1.15 seconds and peaks at a tint of 0.5 per channel.
    /// </summary>
    static float flashTime = 1.15f;
    static float maxSaturation = 0.5f;

	private void Awake()
	{
		ButtonProcessor button = GetComponent<ButtonProcessor>();
		button.OnButtonPressed += HandleButtonPressed;
        button.OnPressDetected += HandlePressDetected;
	}
    /// <summary>
    /// Holding the button highlights it, and releasing it restores the usual tint.
    /// </summary>
    private void HandlePressDetected(bool press)
    {
        if (press)
        {
            view.renderer.material.SetColor("_TintColor", ButtonProcessor.highlightingColour);
        }
        else
        {
            view.renderer.material.SetColor("_TintColor", ButtonProcessor.usualColour);
        }
    }

    private void HandleButtonPressed()
	{
        // A disabled button neither flashes nor raises either event.
        if (_buttonEnabled)
        {
            Flash();
            this.OnButtonPressed.InvokeEvent();
            this.OnIdButtonPressed.InvokeEvent(this.id);
        }
	}

	public DialogButton AddDialogButton()
	{
		// The new DialogButton takes the id as it is now; a later change to id is not passed on to
		// it.
		_dialogButton = gameObject.AddComponent<DialogButton>();
		_dialogButton.buttonID = this.id;
        return _dialogButton;
	}


    #region flash
    /// <summary>
    /// Restarts the flash timer and drops the blink shader so the flash tint stays visible.
    /// </summary>
    private void Flash()
    {
        _flashTimeLeft = flashTime;
        StopBlinking();
    }

    void Update()
    {
        if (_flashTimeLeft > 0)
        {
            _flashTimeLeft -= Time.deltaTime;
            // The tint follows sin(timeLeft / 1.15 · π) · 0.5: it is 0 at the start, reaches 0.5
            // halfway at 0.575 seconds left, and falls back toward 0.
            float flashCoef = Mathf.Sin(_flashTimeLeft / flashTime * Mathf.PI) * maxSaturation;
            Color curTintColour = new Color(flashCoef, flashCoef, flashCoef, 0f);
            view.renderer.material.SetColor("_TintColor", curTintColour);
            // On the frame the timer drops below zero, the button's resting look is restored
            // according to its state.
            if (_flashTimeLeft < 0)
            {
                if(buttonEnebled){
                    if(blinking){
                        StartBlinking();
                    }else{
                        view.renderer.material.SetColor("_TintColor", ButtonProcessor.usualColour);
                    }
                }else{
                    view.renderer.material.SetColor("_TintColor", ButtonProcessor.disablingColour);
                }
            }
        }
    }

    #endregion

    #region blinking
    public bool blinking
    {
        get { return _blinking; }
        set { 
            _blinking = value; 
            // During a flash, _flashTimeLeft is still positive, so blinking is held back until
            // the flash has ended, when Update starts it.
            if(_blinking && (_flashTimeLeft <= 0) && buttonEnebled){
                StartBlinking();
            }else{
                StopBlinking();
            }
        }
    }

    /// <summary>
    /// Switches the view's material to the blink shader and sets its timing parameters.
    /// </summary>
    private void StartBlinking()
    {
        Material mat = view.renderer.material;
        mat.shader = Shader.Find("EpicHeroes/UI/UIAnimatedBlink");
        mat.SetFloat("_Multiplier", 0.3f);
        mat.SetFloat("_TimeDelayX", 0.3f);
        mat.SetFloat("_TimeDelayY", 0.3f);
        mat.SetFloat("_TimeShift", 2.0f);
        mat.SetFloat("_Duration", 3.5f);
        mat.SetFloat("_BlinkDuration", 0.35f);
        view.renderer.material = mat;
    }

    private void StopBlinking()
    {
        // Switches back to the selection shader without changing the tint.
        Material mat = view.renderer.material;
        mat.shader = Shader.Find("EpicHeroes/UI/Selection");
        view.renderer.material = mat;
    }
    #endregion

    #region enable&disable
    public bool buttonEnebled
    {
        get { return _buttonEnabled; }
        set
        {
            // Only a change acts. Enabling restarts blinking or restores the usual tint; disabling
            // removes the blink shader and applies the disabled tint, while the blinking flag is
            // kept for a later re-enable.
            if(value != _buttonEnabled){
                _buttonEnabled = value;
                if(value){
                    if(blinking){
                        StartBlinking();
                    }else{
                        view.renderer.material.SetColor("_TintColor", ButtonProcessor.usualColour);
                    }
                }else{
                    if(blinking){
                        StopBlinking();
                    }
                    view.renderer.material.SetColor("_TintColor", ButtonProcessor.disablingColour);
                }
            }
        }
    }

    public void SetEnabled()
    {
        buttonEnebled = true;
    }

    public void SetDisabled()
    {
        buttonEnebled = false;
    }

    private bool _buttonEnabled = true;


    #endregion

    #endregion

    public void SetUILockUntilClick()
    {
        // Passed straight to the ButtonProcessor on this object.
        this.GetComponent<ButtonProcessor>().SetUILockUntilClick();
    }
}
