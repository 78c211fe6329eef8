/*
 * Plays a scripted conversation between portraits on the left and right of the screen. Show loads
 * every cue whose dialogId matches, sorted by number, into a queue, and prepares the curves,
 * layout and button handlers. StartDialog animates the background in and then shows the first cue.
 * Each cue runs UpdateDialog, which builds an ActionSequence of ActionAccords: the previous text
 * and talk pose go out, the portrait on the speaking side is swapped if its icon changed, then the
 * new text and indicators come in. Continue advances only after that sequence has finished, and
 * skip or an empty queue runs FinishDialog, which animates everything out and closes the dialog.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class OnMapStoryDialog : AbstractDialog
{
	public Transform leftPerson;
	public SimpleSprite leftPersonIcon;
	public SpriteText leftPersonLabel;
	public Transform leftPersonLabelBackground;
    public UIAnimationCurves leftCurvesTalk;
    public UIAnimationCurves leftCurvesIn;
    public UIAnimationCurves leftCurvesOut;

	public Transform rightPerson;
	public SimpleSprite rightPersonIcon;
	public SpriteText rightPersonLabel;
	public Transform rightPersonLabelBackground;
    public UIAnimationCurves rightCurvesTalk;
	public UIAnimationCurves rightCurvesIn;
	public UIAnimationCurves rightCurvesOut;

	public SpriteText message;
	public UIAnimationCurves messageIn;
	public UIAnimationCurves messageOut;
    public UIAnimationCurves messageGroup;

	public SpriteText messageNext;
	public UIAnimationCurves messageNextCurves;
    public UIAnimationCurves messageNextLoopCurves;

	public PackedSprite background;

	public UIButton continueButton;

	public UIButton skipButton;
    public SpriteText skipButtonLabel;
	public UIAnimationCurves skipButtonCurves;
    
    /// <summary>
    /// Cues still to show, in ascending number order; ShowNextCue takes them from the front.
    /// </summary>
    private Queue<CueRef> _cues = new Queue<CueRef>();

    /// <summary>
    /// The cue shown before _current, or null before the second cue. UpdateDialog compares its side
    /// and icon with _current to decide whether the talk pose changes.
    /// </summary>
    private CueRef _previous;
    private CueRef _current;

	/// <summary>
	/// Set once a portrait has been animated in on that side, so FinishDialog animates out only the
	/// sides that appeared.
	/// </summary>
	private bool _leftVisible;
	private bool _rightVisible;

    /// <summary>
    /// The transition now playing. Both button handlers act only when it has finished, so
    /// StartDialog must run before any press reads it.
    /// </summary>
    private ActionSequence _sequence;
    /// <summary>
    /// Delayed loop of the next indicator. It is rebuilt for every cue and terminated before a new
    /// one is made or the dialog ends.
    /// </summary>
    private ActionSequence _middleSequence;

    /// <summary>
    /// The Color(r, g, b) constructor leaves alpha at 1. Skip-label tint and the target color of
    /// the next indicator.
    /// </summary>
    private static Color COLOR_YELLOW_TEXT = new Color(0.8f, 0.65f, 0.4f);

    /// <summary>
    /// Icon currently shown on each side, empty until a cue first uses that side; UpdateSide
    /// compares it with the cue's icon.
    /// </summary>
    private string _leftIcon = string.Empty;
    private string _rightIcon = string.Empty;

	public static OnMapStoryDialog Show(App app, string dialogId)
    {
        // `as` yields null if the shown dialog is not an OnMapStoryDialog, and SetContent would
        // then fail on it.
        OnMapStoryDialog dialog = AbstractDialog.ShowDialog(app, "OnMapStoryDialog") as OnMapStoryDialog;
        dialog.SetContent(dialogId);
		return dialog;
	}
	
	protected override string GetPrefabName()
    {
		return "OnMapStoryDialog";
	}

    public CueRef GetCurrent()
    {
        return _current;
    }
	
	private void SetContent(string dialogId)
    {
        // create cues queue
        List<CueRef> cues = Reference.GetList<CueRef>();
        // Keeps only this dialog's cues. If none match, the queue is empty and the first
        // ShowNextCue goes straight to FinishDialog.
        cues = cues.FindAll(a => { return a.dialogId == dialogId; } );
        // Subtracting the numbers orders them ascending: for numbers 3 and 1 the result is 2, so 3
        // sorts after 1. List.Sort is not stable, so cues that share a number have no fixed order.
        cues.Sort((a, b) => { return a.number - b.number; });

        _cues = new Queue<CueRef>(cues);
            
        // ui animations setup
        leftCurvesTalk.CollectElements();
        leftCurvesTalk.SetRelativeTime(0.0f);

        leftCurvesIn.CollectElements();
        leftCurvesOut.CollectElements();
        leftCurvesIn.SetRelativeTime(0.0f);

        rightCurvesTalk.CollectElements();
        rightCurvesTalk.SetRelativeTime(0.0f);

        rightCurvesIn.CollectElements();
        rightCurvesOut.CollectElements();
        rightCurvesIn.SetRelativeTime(0.0f);

		skipButtonCurves.CollectElements();
		skipButtonCurves.SetRelativeTime(0.0f);

        messageNextCurves.CollectElements();
        messageNextLoopCurves.CollectElements();
		messageNextCurves.SetRelativeTime(0.0f);

		messageIn.CollectElements();
		messageOut.CollectElements();

        messageGroup.CollectElements();
        messageGroup.SetRelativeTime(0.0f);

        // UI setup
		float width = UIScreen.GetEZWidth();
		// Leaves a 100-unit margin on each side of the text: for a width of 1024, text wraps at
		// 824.
		message.maxWidth = width - 200;
		message.Text = string.Empty;

        Vector3 position = messageNext.transform.parent.position;
        // Horizontal positions are centered on zero, so width / 2 - 20 puts the next indicator 20
        // units inside the right edge (492 for a width of 1024).
        messageNext.transform.parent.position = new Vector3(width / 2 - 20.0f, position.y, position.z);

        position = skipButton.transform.position;
        // -width / 2 puts the skip button at the left edge.
        skipButton.transform.position = new Vector3(-width / 2, position.y, position.z);

        // Handlers are added once per Show, because SetContent runs only from Show.
        continueButton.GetComponent<ButtonProcessor>().OnButtonPressed += OnContinueButtonPressed;

        skipButton.GetComponent<ButtonProcessor>().OnPressDetected += OnSkipButtonPressDetected;
        skipButton.GetComponent<ButtonProcessor>().OnButtonPressed += OnSkipButtonPressed;
	}

    /// <summary>
    /// Applies _current's title and portrait to the widgets on its side. A side other than LEFT or
    /// RIGHT leaves the widgets null.
    /// </summary>
    private void ChangeCurrentIcon()
    {
        SimpleSprite icon = null;
        SpriteText label = null;
        Transform background = null;

        if (_current.side == CueSide.LEFT)
        {
            icon = leftPersonIcon;
            label = leftPersonLabel;
            background = leftPersonLabelBackground;
        }
        else if (_current.side == CueSide.RIGHT)
        {
            icon = rightPersonIcon;
            label = rightPersonLabel;
            background = rightPersonLabelBackground;
        }

        label.Text = _current.title;

        string path = App.uiTexturesPath + "Heroes/" + _current.icon;
        // If the texture does not load, only the label text changes and the old portrait stays.
        Texture2D texture = AssetBundlesUtils.CheckLoadAndInstantiateTexture(path);

		if (texture != null)
        {
            HeroDialogImage.Info info = HeroDialogImage.GetInfo(_current.icon);

            icon.SetSize(info.Width, info.Height);
			icon.SetTexture(texture);

            if (_current.side == CueSide.LEFT)
            {
                // The left portrait uses normal UVs and sits 300 + info.Offset units to the right
                // of its anchor.
                icon.SetUVs(new Rect(0.0f, 0.0f, 1.0f, 1.0f));
                icon.SetOffset(new Vector3(300.0f + info.Offset, 0.0f, 0.0f));

                Vector3 position = background.localPosition;
				// Moves the label background by half the label's width, for example to 60 for a
				// 120-unit label. The right side uses the negative value.
				position.x = label.TotalWidth / 2;
				background.localPosition = position;
            }
            else
            {
                // A negative UV width mirrors the right portrait horizontally, and its offset is
                // the negative of the left one.
                icon.SetUVs(new Rect(1.0f, 0.0f, -1.0f, 1.0f));
                icon.SetOffset(new Vector3(-300.0f - info.Offset, 0.0f, 0.0f));

                Vector3 position = background.localPosition;
				position.x = -label.TotalWidth / 2;
				background.localPosition = position;
            }
		}
    }

	/// <summary>
	/// Takes the per-side icon field by ref so it can record the new icon. It adds steps only when
	/// the cue's icon differs: an out animation if a portrait was already shown, the swap, then an
	/// in animation.
	/// </summary>
	private void UpdateSide(ref string icon, ActionSequence s)
    {
		if (icon != _current.icon)
        {
			if (!string.IsNullOrEmpty(icon))
				s.Add(new Action_AnimatePersonIcon(this, _current.side, -1));

			// The swap runs between the out and in animations because the sequence runs its steps
			// in order. Being a complete-on-terminate action, it still swaps if the sequence is
			// terminated.
			s.Add(new Action_CallCompleteOnTerminate(() => { ChangeCurrentIcon(); } ));
			s.Add(new Action_AnimatePersonIcon(this, _current.side, 1));

			if (_current.side == CueSide.LEFT)
				_leftVisible = true;
			else if (_current.side == CueSide.RIGHT)
				_rightVisible = true;

			// The field is updated when the sequence is built, not when it plays, so the next cue
			// compares against this icon at once.
			icon = _current.icon;
		}
	}

    /// <summary>
    /// Example: previous LEFT with icon A and current RIGHT with icon B, and no right portrait yet.
    /// The first accord adds the left talk pose out. UpdateSide adds the swap and the right
    /// portrait in, with no out step. The last accord adds the right talk pose in along with the
    /// text.
    /// </summary>
    private void UpdateDialog()
    {
        _sequence = new ActionSequence();      

        // There is nothing to animate out for the first cue.
        if (_previous != null)
        {
            ActionAccord accord = new ActionAccord();
			accord.Add(new Action_AnimateMessageTextOut(this)); 
			accord.Add(new Action_AnimateMessageNext(_app, this, -1));
			accord.Add(new Action_RealtimeCurves(skipButtonCurves, -1));
            
			// The talk pose is reversed only when a different speaker, by side or by icon, takes
			// over.
			if (_previous.side != _current.side || _previous.icon != _current.icon)
            {
                accord.Add(new Action_AnimatePersonIconTalk(this, _previous.side, -1));
            }

            _sequence.Add(accord);
        }

        if (_current.side == CueSide.LEFT)
		{
			UpdateSide(ref _leftIcon, _sequence);
		}
		else if (_current.side == CueSide.RIGHT)
		{
			UpdateSide(ref _rightIcon, _sequence);
		}

        ActionAccord lastAccord = new ActionAccord();

        if (_previous != null)
        {
            if (_previous.side != _current.side || _previous.icon != _current.icon)
            {
                lastAccord.Add(new Action_AnimatePersonIconTalk(this, _current.side, 1));
            }
        }
        else
        {
            // The first cue always brings in its speaker's talk pose.
            lastAccord.Add(new Action_AnimatePersonIconTalk(this, _current.side, 1));
        }

        lastAccord.Add(new Action_AnimateMessageTextIn(this, _current));
        lastAccord.Add(new Action_AnimateMessageNext(_app, this, 1));
        lastAccord.Add(new Action_RealtimeCurves(skipButtonCurves));

        _sequence.Add(lastAccord);

        // middle animation with constant delay
        if (_middleSequence != null)
        {
            _middleSequence.Terminate();
            _middleSequence = null;
        }

        _middleSequence = new ActionSequence();
        // The next-indicator loop starts 3 real-time seconds after the transition ends.
        _middleSequence.Add(new Action_RealtimeDelay(_app, 3.0f));
        _middleSequence.Add(new Action_AnimateMessageNextLoop(messageNextLoopCurves));

        _sequence.OnFinish += (GameAction a) =>
        {
            _middleSequence.Start();
        };

        // Until this sequence reaches Finished, continue and skip presses are ignored.
        _sequence.Start();
    }

    private void OnSkipButtonPressed()
    {
        if (_sequence.actionState == ActionState.Finished)
        {
			// Disables the button before the exit sequence starts, so the press is acted on once.
			skipButton.SetControlState(UIButton.CONTROL_STATE.DISABLED, true);
			FinishDialog();
		}
    }

    private void OnSkipButtonPressDetected(bool pressed)
    {
        if (_sequence.actionState == ActionState.Finished)
        {
			Color color = COLOR_YELLOW_TEXT;
			
			// Halves the label's RGB while it is held: (0.8, 0.65, 0.4) becomes (0.4, 0.325, 0.2),
			// and alpha stays 1.
			if (pressed)
				color *= new Color(0.5f, 0.5f, 0.5f, 1.0f);
			
			skipButtonLabel.SetColor(color);
		}
    }
 
	private void OnContinueButtonPressed()
    {
        if (_sequence.actionState == ActionState.Finished)
        {
		  ShowNextCue();
        }
	}

    /// <summary>
    /// Must follow Show. The background and the message group animate in together, and only then is
    /// the first cue shown.
    /// </summary>
    public void StartDialog()
    {
        _sequence = new ActionSequence();
        _sequence.Add(new ActionAccord(new Action_AnimateBackground(this, 1), new Action_RealtimeCurves(messageGroup)));
        _sequence.Add(new Action_CallCompleteOnTerminate(() => { ShowNextCue(); }));
        _sequence.Start();
    }

    private void ShowNextCue()
    {
        if (_cues.Count > 0)
        {
            // Shifting _current into _previous lets UpdateDialog see which speaker is leaving.
            _previous = _current;
            _current = _cues.Dequeue();

            UpdateDialog();
        }
        else
        {
            FinishDialog();
        }
    }

    /// <summary>
    /// Reached from the skip button or from an empty queue. The exit plays in three stages: text
    /// and talk pose out, then visible portraits out, then the message group and background
    /// together. After that the dialog closes.
    /// </summary>
    private void FinishDialog()
    {
        // Finish middle animation
        if (_middleSequence != null)
        {
            _middleSequence.Terminate();
			_middleSequence = null;
		}

        _sequence = new ActionSequence();

		// _current is null when no cue was ever shown, and the text-out stage is then left out.
		if (_current != null)
		{
	        ActionAccord accord = new ActionAccord();
	        accord.Add(new Action_AnimateMessageTextOut(this));
	        accord.Add(new Action_AnimatePersonIconTalk(this, _current.side, -1));
	        accord.Add(new Action_AnimateMessageNext(_app, this, -1));
	        accord.Add(new Action_RealtimeCurves(skipButtonCurves, -1));
	        _sequence.Add(accord);	
		}

        ActionAccord lastAccord = new ActionAccord();

        if (_leftVisible)
        {
            lastAccord.Add(new Action_AnimatePersonIcon(this, CueSide.LEFT, -1));
        }

        if (_rightVisible)
        {
            lastAccord.Add(new Action_AnimatePersonIcon(this, CueSide.RIGHT, -1));
        }

        _sequence.Add(lastAccord);

        _sequence.Add(new ActionAccord(new ActionSequence(
            new Action_CallCompleteOnTerminate( () => { messageGroup.CollectElements(); } ),
            new Action_RealtimeCurves(messageGroup, -1)),
            new Action_AnimateBackground(this, -1)));
		
        // CloseDialog runs only after the whole exit sequence has finished.
        _sequence.OnFinish += (GameAction a) => {
			CloseDialog();
		};

		_sequence.Start();
	}

    #region dialog actions	

	/// <summary>
	/// Plays the background's own curves in the given direction and finishes when they finish.
	/// Terminating it jumps the curves to relative time 1.
	/// </summary>
	private class Action_AnimateBackground : Action_CompleteOnTerminate
	{
		private UIAnimationCurves _curves;

		private int _direction;
		
		public Action_AnimateBackground(OnMapStoryDialog dialog, int direction)
		{
			_direction = direction;
			_curves = dialog.background.GetComponent<UIAnimationCurves>();

			// Only the in direction resets the curves to their start.
			if (direction == 1)
			{
				_curves.CollectElements();
				_curves.SetRelativeTime(0.0f);
			}
		}
		
		void OnCurvesFinished()
		{
			Finish();
		}
		
		protected override void Release()
		{
			// Each action here adds its OnFinish handler in Start and removes it in Release, so a
			// shared curves object does not call an old action.
			_curves.OnFinish -= OnCurvesFinished;
			base.Release();
		}

		public override void Start()
		{
			base.Start();
			_curves.OnFinish += OnCurvesFinished;
			_curves.Play(_direction);
		}
		
		protected override void Complete()
		{
			_curves.SetRelativeTime(1.0f);
		}
	}

	private class Action_AnimateMessageTextOut : Action_CompleteOnTerminate
	{
		private UIAnimationCurves _curves;
		
		public Action_AnimateMessageTextOut(OnMapStoryDialog dialog)
		{
			_curves = dialog.messageOut;
			// The reset happens when UpdateDialog or FinishDialog builds the action, not when it
			// runs.
			_curves.SetRelativeTime(0.0f);
		}

		void OnCurvesFinished()
		{
			Finish();
		}

		protected override void Release()
		{
			_curves.OnFinish -= OnCurvesFinished;
			base.Release();
		}		
		
		public override void Start()
		{
			base.Start();
			_curves.OnFinish += OnCurvesFinished;
			_curves.Play();
		}

		protected override void Complete()
		{
			_curves.SetRelativeTime(1.0f);
		}
	}

	private class Action_AnimateMessageTextIn : Action_CompleteOnTerminate
	{
		private UIAnimationCurves _curves;
		
		private OnMapStoryDialog _dialog;

		private CueRef _cue;
		
		public Action_AnimateMessageTextIn(OnMapStoryDialog dialog, CueRef cue)
		{
			_cue = cue;
			_dialog = dialog;
			_curves = dialog.messageIn;
			_curves.SetRelativeTime(0.0f);
		}

		void OnCurvesFinished()
		{
			Finish();
		}

		protected override void Release()
		{
			_curves.OnFinish -= OnCurvesFinished;
			base.Release();
		}		
		
		public override void Start()
		{
			base.Start();
			// The text is set at Start and again in Complete, so a terminated action still leaves
			// the cue's description on screen.
			_dialog.message.Text = _cue.description;
			_curves.OnFinish += OnCurvesFinished;
			_curves.Play();
		}
		
		protected override void Complete()
		{
			_dialog.message.Text = _cue.description;
			_curves.SetRelativeTime(1.0f);
		}
	}

    /// <summary>
    /// Plays like Action_RealtimeCurves, but on terminate it only stops the loop instead of jumping
    /// it to its end.
    /// </summary>
    private class Action_AnimateMessageNextLoop : Action_RealtimeCurves
    {
        public Action_AnimateMessageNextLoop(UIAnimationCurves curves) : base(curves) { }

        protected override void Complete()
        {
            _curves.Stop();
        }
    }

    /// <summary>
    /// For 0.2 real-time seconds it eases the indicator's tint from its starting color toward
    /// COLOR_YELLOW_TEXT and its local position toward zero. The direction affects only the curves,
    /// and the action finishes when the curves report finished.
    /// </summary>
    private class Action_AnimateMessageNext : Action_RealtimeUpdatable
    {
        private UIAnimationCurves _curves;

        private OnMapStoryDialog _dialog;

        private int _direction;
        
        private Color _color;   

        private Vector3 _position;

        private Transform _transform;
        
        public Action_AnimateMessageNext(App app, OnMapStoryDialog dialog, int direction)
        : base(app, 0.2f)
        {
            _dialog = dialog;
            _direction = direction;
            _curves = _dialog.messageNextCurves;
            _transform = _dialog.messageNext.transform;
        }

        protected override void Update()
        {
            float relativeTime = _time / _duration;
            // Clamped at 1 because updates continue until the action is released. Example: at
            // _time 0.1, relativeTime is 0.5 and SmoothStep gives the midpoint of each range.
            relativeTime = relativeTime > 1.0f ? 1.0f : relativeTime;

            Color color;
            color.r = Mathf.SmoothStep(_color.r, COLOR_YELLOW_TEXT.r, relativeTime);
            color.g = Mathf.SmoothStep(_color.g, COLOR_YELLOW_TEXT.g, relativeTime);
            color.b = Mathf.SmoothStep(_color.b, COLOR_YELLOW_TEXT.b, relativeTime);
            color.a = 1.0f;

            Vector3 position;
            position.x = Mathf.SmoothStep(_position.x, 0.0f, relativeTime);
            position.y = Mathf.SmoothStep(_position.y, 0.0f, relativeTime);
            position.z = Mathf.SmoothStep(_position.z, 0.0f, relativeTime);

            _curves.SetBaseColor(color);
            _transform.localPosition = position;
        }

        void OnCurvesFinished()
        {
            Finish();
        }

        protected override void Release()
        {
            _curves.OnFinish -= OnCurvesFinished;
            base.Release();
        }		

        public override void Start()
        {
            base.Start();
            // The start color and position are captured at Start, so the easing begins from
            // wherever the indicator is then.
            _color = _dialog.messageNext.Color;
            _position = _transform.localPosition;
            _curves.OnFinish += OnCurvesFinished;
            _curves.Play(_direction);
        }

        protected override void Complete()
        {
            _curves.SetRelativeTime(1.0f);
        }
    }

	private class Action_AnimatePersonIconTalk : Action_CompleteOnTerminate
	{
		private UIAnimationCurves _curves;
		
		private int _direction;

        public Action_AnimatePersonIconTalk(OnMapStoryDialog dialog, CueSide side, int direction)
		{
			_direction = direction;

			// Any side other than LEFT uses the right talk curves.
			if (side == CueSide.LEFT)
			{
				_curves = dialog.leftCurvesTalk;
			}
			else
			{
				_curves = dialog.rightCurvesTalk;
			}
		}

		void OnCurvesFinished()
		{
			Finish();
		}

		protected override void Release()
		{
			_curves.OnFinish -= OnCurvesFinished;
			base.Release();
		}		
		
		public override void Start()
		{
			base.Start();
			_curves.OnFinish += OnCurvesFinished;
			_curves.Play(_direction);
		}
		
		protected override void Complete()
        {
            _curves.SetRelativeTime(1.0f);
        }
	}

	private class Action_AnimatePersonIcon : Action_CompleteOnTerminate
	{
        private OnMapStoryDialog _dialog;

        private UIAnimationCurves _curves;

		private int _direction;

        public Action_AnimatePersonIcon(OnMapStoryDialog dialog, CueSide side, int direction)
		{
            _dialog = dialog;
			_direction = direction;

			// Direction picks the in or the out curves, and both are played forward with Play().
			if (side == CueSide.LEFT)
			{
                if (_direction == 1)
                {
                    _curves = _dialog.leftCurvesIn;
                }
                else
                {
                    _curves = _dialog.leftCurvesOut;
                }
			}
			else
			{
                if (_direction == 1)
                {
                    _curves = _dialog.rightCurvesIn;
                }
                else
                {
                    _curves = _dialog.rightCurvesOut;
                }
			}
		}

		void OnCurvesFinished()
		{
			Finish();
		}

		protected override void Release()
		{
			_curves.OnFinish -= OnCurvesFinished;
			base.Release();
		}		
		
		public override void Start()
		{
			base.Start();
			_curves.OnFinish += OnCurvesFinished;
			_curves.Play();
		}
		
		protected override void Complete()
		{
			_curves.SetRelativeTime(1.0f);
		}
	}

    #endregion
}

/// <summary>
/// Terminate calls Complete before the base Terminate, so every subclass jumps to its end state
/// instead of stopping midway.
/// </summary>
public abstract class Action_CompleteOnTerminate : GameAction
{
    public override void Terminate()
    {
        Complete();
        base.Terminate();
    }
    protected abstract void Complete();
}

/// <summary>
/// Runs the delegate on Start and finishes at once. If it is terminated instead, the delegate runs
/// through Complete.
/// </summary>
public class Action_CallCompleteOnTerminate : Action_CompleteOnTerminate
{
    private System.Action _action;

    public Action_CallCompleteOnTerminate(System.Action action)
    {
	    _action = action;
	}
	
	public override void Start()
    {
	    base.Start();
	    Complete();
	    Finish();
	}
	
	protected override void Complete()
	{
		LangUtils.InvokeEvent(_action);
	}
}

/// <summary>
/// Uses Time.realtimeSinceStartup, which is not affected by Time.timeScale, and receives frames
/// from the app's OnUpdate event between Start and Release.
/// </summary>
public abstract class Action_RealtimeUpdatable : Action_CompleteOnTerminate
{
    protected App _app;
    protected float _startTime = 0.0f;
    protected float _time = 0.0f;
    protected float _deltaTime = 0.0f;
    protected float _lastTime = 0.0f;
    protected float _duration = 0.0f;

    public Action_RealtimeUpdatable(App app, float duration)
    {
        _app = app;
        _duration = duration;
    }

    public override void Start()
    {
        base.Start();
        _startTime = Time.realtimeSinceStartup;
        _app.unityApplication.OnUpdate += OnUpdateAction;
        // With _lastTime reset to 0, the first frame's _deltaTime equals the whole time elapsed
        // since Start.
        _lastTime = 0.0f;
    }

    protected override void Release()
    {
        _app.unityApplication.OnUpdate -= OnUpdateAction;
        base.Release();
    }

    private void OnUpdateAction()
    {
        _time = Time.realtimeSinceStartup - _startTime;
        // _time is measured from Start and _deltaTime is the time since the previous frame.
        _deltaTime = _time - _lastTime;

        Update();

        _lastTime = _time;
    }

    protected abstract void Update();
}

public class Action_RealtimeCurves : Action_CompleteOnTerminate
{
    protected UIAnimationCurves _curves;
    protected int _direction;

    public Action_RealtimeCurves(UIAnimationCurves curves, int direction)
    {
        _curves = curves;
        _direction = direction;
	}

    /// <summary>
    /// Plays forward, with direction 1.
    /// </summary>
    public Action_RealtimeCurves(UIAnimationCurves curves) : this(curves, 1) { }

    public override void Start()
    {
        base.Start();
        _curves.OnFinish += OnCurvesFinished;
        _curves.Play(_direction);
	}
	
	protected override void Release()
	{
	    _curves.OnFinish -= OnCurvesFinished;
	    base.Release();
	}
	
	private void OnCurvesFinished()
	{
	    Finish();
	}
	
    protected override void Complete()
    {
        // Terminating jumps the curves to relative time 1 and stops them.
        _curves.SetRelativeTime(1.0f);
        _curves.Stop();
    }
}

public class Action_RealtimeDelay : Action_RealtimeUpdatable
{
    public Action_RealtimeDelay(App app, float duration) : base(app, duration) { }

    /// <summary>
    /// Finishes on the first frame at or past the duration: a 3.0 s delay ends on the first update
    /// at 3.0 s or later.
    /// </summary>
    protected override void Update()
    {
        if (_time >= _duration)
        {
            Complete();
            Finish();
        }
    }

    protected override void Complete() { }
}
