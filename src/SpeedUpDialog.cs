/*
 * Offers ways to shorten the global timer named by _timerId: fixed half-hour and one-hour
 * speedups, a free speedup once the time left is shorter than its length, and finishing now for a
 * price based on the time left. Show opens the prefab through AbstractDialog.ShowDialog and then
 * Initialize wires the buttons, reads the speedup prices and runs a first Update. After that,
 * Update polls the timer every frame, refreshes the texts when the second changes, and closes the
 * dialog once the timer is gone or has run out. Every purchase goes through PerformSpeedup, which
 * checks that the player can pay, speeds up the timer, flags a full save and raises
 * OnPerformSpeedUp.
 */
using System;

using UnityEngine;
using Random = UnityEngine.Random;


public class SpeedUpDialog : AbstractDialog
{
    public SpriteText TimerText;
    public SpriteText FinishNowText;

    public SpriteText SpeedUpTextLeft;
    public SpriteText SpeedUpTextRight;

    public SpriteText SpeedUpTextTimeLeft;
    public SpriteText SpeedUpTextTimeRight;
    public SpriteText SpeedUpTextTimeFree;

    public UIButton ButtonFinishNow;
    public UIButton ButtonLeft;
    public UIButton ButtonRight;
    public UIButton CloseButton;

    public GameObject SpeedUpFinishNowPlate;
    public GameObject SpeedUpFreePlate;

    public GameObject ButtonLeftDisablePlate;
    public GameObject ButtonRightDisablePlate;

    public event Action<TimeSpan, int, string, bool> OnPerformSpeedUp;

    // constructor
    public SpeedUpDialog()
    { }


    protected override string GetPrefabName()
    {
        return "SpeedUpDialog";
    }

    /// <summary>
    /// The dialog is returned so the caller can subscribe to OnPerformSpeedUp.
    /// </summary>
    public static SpeedUpDialog Show(App app, string timerId)
    {
        SpeedUpDialog dialog = AbstractDialog.ShowDialog(app, "SpeedUpDialog") as SpeedUpDialog;
        dialog.Initialize(timerId);
        return dialog;
    }

    private void SetPressedDelegate(UIButton button, Action action)
    {
        button.GetComponent<ButtonProcessor>().OnButtonPressed += action;
    }

    private void Initialize(string timerId)
    {
        // Every later timer query and speedup uses this id.
        _timerId = timerId;

        SetPressedDelegate(CloseButton, OnCloseButtonPressed);
        SetPressedDelegate(ButtonFinishNow, OnFinishNowButtonPressed);
        SetPressedDelegate(ButtonLeft, OnLeftButtonPressed);
        SetPressedDelegate(ButtonRight, OnRightButtonPressed);

        UnityUtils.SetVisible(ButtonLeftDisablePlate, false);
        UnityUtils.SetVisible(ButtonRightDisablePlate, false);

        // creating short BUTTON ACTIONS
        _speedupHalfHourTime = new TimeSpan(0, 30, 0);
        // Prices are fetched once, when the dialog opens, and the button labels don't follow later
        // changes.
        _speedupHalfHour = GetSpeedupRef(_speedupHalfHourTime);

        SpeedUpTextTimeLeft.Text = FormatSpeedupTime(_speedupHalfHourTime);
        SpeedUpTextLeft.Text = _speedupHalfHour.price.ToString();

        _speedupHourTime = new TimeSpan(1, 0, 0);
        _speedupHour = GetSpeedupRef(_speedupHourTime);

        SpeedUpTextTimeRight.Text = FormatSpeedupTime(_speedupHourTime);
        SpeedUpTextRight.Text = _speedupHour.price.ToString();

        _speedupFree = GetFreeSpeedup();
        // The free speedup is given in seconds and turned into ticks; for example, 300 seconds
        // becomes five minutes.
        _speedupFreeTime = new TimeSpan(_speedupFree.seconds * TimeSpan.TicksPerSecond);
        SpeedUpTextTimeFree.Text = FormatSpeedupTime(_speedupFreeTime);

        // The finish-now plate shows first. UpdateButtons swaps to the free plate once the time
        // left drops below _speedupFreeTime.
        _freeSpeedUpVisible = false;
        UnityUtils.SetVisible(SpeedUpFreePlate, false);
        UnityUtils.SetVisible(SpeedUpFinishNowPlate, true);

        // updating GUI info
        Update();   
    }

    private void UpdateButtons(TimeSpan timeLeft)
    {
        // The swap goes one way only: UpdateButtons never brings the finish-now plate back.
        if (timeLeft < _speedupFreeTime)
        {
            if (!_freeSpeedUpVisible)
            {
                _freeSpeedUpVisible = true;
                UnityUtils.SetVisible(SpeedUpFreePlate, true);
                UnityUtils.SetVisible(SpeedUpFinishNowPlate, false);
            }
        }


        // A button is disabled once the time left is shorter than what it would remove. With 45
        // minutes left, only the one-hour button is disabled. Buttons are never enabled again.
        if (timeLeft < _speedupHalfHourTime)
        {
            SetDisabled(ButtonLeft, ButtonLeftDisablePlate, ref _leftButtonEnabled);
        }

        if (timeLeft < _speedupHourTime)
        {
            SetDisabled(ButtonRight, ButtonRightDisablePlate, ref _rightButtonEnabled);
        }
    }


    /// <summary>
    /// The ref flag makes repeated calls cheap: a button is disabled and its plate shown only once.
    /// </summary>
    private void SetDisabled(UIButton button, GameObject disablePlate, ref bool enabled)
    {
        if (enabled)
        {
            button.SetControlState(UIButton.CONTROL_STATE.DISABLED, true);
            UnityUtils.SetVisible(disablePlate, true);

            enabled = false;
        }
    }


    private string FormatSpeedupTime(TimeSpan time)
    {
        return GlobalTimers.GetStringByTimeSpan(time, GlobalTimers.TimeFormat.XX_UNITS);
    }

    private void OnCloseButtonPressed()
    {
        CloseDialog();
    }

    private void OnFinishNowButtonPressed()
    {
        // The finish-now price is worked out again at the moment of the press, from the current
        // time left, not from the shown text. The dialog closes only if the purchase succeeds.
        if (!_freeSpeedUpVisible)
        {
            TimeSpan timeLeft = _app.globalTimers.TimeLeft(_timerId);
            int price = CalculateFinishNowPrice(timeLeft);

            if (PerformSpeedup(timeLeft, "hard", price, true))
            {
                CloseDialog();
            }
        }
        else
        {
            // The free path uses "soft" currency at price 0 and keeps the dialog open. The
            // finish-now plate is shown again, but _freeSpeedUpVisible stays true.
            PerformSpeedup(_speedupFreeTime, "soft", 0, false);

            UnityUtils.SetVisible(SpeedUpFinishNowPlate, true);
            UnityUtils.SetVisible(SpeedUpFreePlate, false);   
        }
    }

    private void OnLeftButtonPressed()
    {
        PerformSpeedup(_speedupHalfHourTime, _speedupHalfHour.currency, _speedupHalfHour.price, false);
    }

    private void OnRightButtonPressed()
    {
        PerformSpeedup(_speedupHourTime, _speedupHour.currency, _speedupHour.price, false);
    }


    private bool PerformSpeedup(TimeSpan time, string currency, int price, bool wasFinishNow)
    {
        bool isHC = currency == "hard";

        // Only hard-currency purchases pass a source label to the purchase check; soft ones pass
        // an empty string.
        string source = String.Empty;
        if (isHC) source = "Speed Up";

        if (StandardDialog.CanBuyDialog(_app, isHC, price, source))
        {
            // perform finish_now logic
            _app.globalTimers.SpeedupTimer(_timerId, time, price == 0);
            _app.saveFlags.Set(SaveManager.SaveType.All);
            // The event gets time, price, currency and wasFinishNow, in an order that differs from
            // this method's parameters.
            LangUtils.InvokeEvent(this.OnPerformSpeedUp, time, price, currency, wasFinishNow);
            return true;
        }

        return false;
    }

    private SpeedupRef GetFreeSpeedup()
    {
        return _app.coreCtx.GetFreeSpeedup();
    }

    private SpeedupRef GetSpeedupRef(TimeSpan time)
    { 
        return _app.coreCtx.GetSpeedupRef(time);
    }

    private int CalculateFinishNowPrice(TimeSpan timeLeft)
    {
        return _app.coreCtx.CalculateFinishNowPrice(timeLeft);
    }

    private void Update()
    {
        // Escape closes the dialog, except during the tutorial.
        if (UnityEngine.Input.GetKeyUp(KeyCode.Escape) && !_app.coreCtx.isTutorial)
        {
            OnCloseButtonPressed();
        }
        

        bool isRunning;
        TimerState timerState = _app.globalTimers.CheckTimer(_timerId, out isRunning);

        // Any timer state other than Present, or no time left, closes the dialog. This is how a
        // finished or completed timer dismisses it.
        if (timerState == TimerState.Present)
        {
            TimeSpan timeLeft = _app.globalTimers.TimeLeft(_timerId);

            if (timeLeft.Ticks > 0)
            {
                // _seconds starts at -1, so the first call always refreshes. Only the seconds part
                // (0–59) of the time left is compared, so the texts, price and buttons update once
                // per ticked second.
                if (_seconds != timeLeft.Seconds)
                {
                    _seconds = timeLeft.Seconds;
                    FinishNowText.Text = CalculateFinishNowPrice(timeLeft).ToString();
                    TimerText.Text = GlobalTimers.GetStringByTimeSpan(timeLeft, 
                        GlobalTimers.TimeFormat.DD_HH_MM_SS);

                    UpdateButtons(timeLeft);
                }
            }
            else
            {
                // dialog should close itself after speeding up
                CloseDialog();
            }
        }
        else
        {
            CloseDialog();
        }
    }


    private string _timerId;
    private int _seconds = -1;

    private SpeedupRef _speedupHalfHour;
    private SpeedupRef _speedupHour;
    private SpeedupRef _speedupFree;

    private TimeSpan _speedupHalfHourTime;
    private TimeSpan _speedupHourTime;
    private TimeSpan _speedupFreeTime;

    /// <summary>
    /// This starting value is replaced with false in Initialize.
    /// </summary>
    private bool _freeSpeedUpVisible = true;

    private bool _leftButtonEnabled = true;
    private bool _rightButtonEnabled = true;
}
