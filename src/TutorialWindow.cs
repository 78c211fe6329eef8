/*
 * Tutorial popup that fills a title, a description and an optional hero portrait, slides in and
 * out through a UIPanelRoller, and reports taps and destruction through its two events.
 * Show(float) keeps it up for a set time. After that, if auto-hide is on, any touch hides it, and
 * it comes back after timeout seconds without input. Close turns auto-hide off and destroys the
 * object when the hide animation ends, or at once if it is already hidden.
 */
using UnityEngine;

//-----------------------------------------------------------------------------
// TutorialWindow : class
//-----------------------------------------------------------------------------

public class TutorialWindow : MonoBehaviour {

  public SpriteText titleText;
  public SpriteText descriptionText;
  public Transform  continueButton; // We need tap on tutorial window to continue location initialization
  public Transform  portraitOffset;

  public float timeout = 2.5f;

  private bool            _destroyOnAnimationFinish;
  private bool            _autoHideEnabled;
  private float           _currentTimeout;
  private float           _showTime; // time after which screen disappears
  private bool            _show;

  public UIPanelRoller    showHidePanel;

  public event System.Action ContinueTapped;
  public event System.Action WindowDestroyed;

  //-----------------------------------------------------------------------------
  void Awake() {
    // Set up button callback
    continueButton.GetComponent<ButtonProcessor>().
      OnButtonPressed += this.OnContinueButtonTapped;
  }

  //-----------------------------------------------------------------------------
  public void SetBehaviour(bool autoHide, bool closeOnContinueTap) {
    // The continue button is visible only when a tap should close the window. autoHide is read
    // each frame by Update.
    if (closeOnContinueTap)
    {
      UnityUtils.SetVisible(continueButton.gameObject, true);
    }
    else
    {
      UnityUtils.SetVisible(continueButton.gameObject, false);
    }

    _autoHideEnabled = autoHide; 
  }

  //-----------------------------------------------------------------------------
  public void SetContent(string title, string description, string heroRefID)
  {
    titleText.Text = title;
    descriptionText.Text = description;

    // Each call with a non-empty id instantiates a new portrait prefab under portraitOffset at
    // local zero.
    if (heroRefID != string.Empty)
    {
      ClassHeroRef heroRef = Reference.Find<ClassHeroRef>(heroRefID);

      GameObject heroPortraitPrefab = 
        AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath +
          "HeroesPortraits/HeroPortrait");

      heroPortraitPrefab.transform.parent = portraitOffset;
      heroPortraitPrefab.transform.localPosition = Vector3.zero;

      HeroPortraitStd heroPortrait = heroPortraitPrefab.GetComponent<HeroPortraitStd>();
      heroPortrait.selected = false;
      heroPortrait.SetContent(heroRef);
    }
  }

  //-----------------------------------------------------------------------------
  public void Show(float time)
  {
    _showTime = time;
    Show(true);
  }

  //-----------------------------------------------------------------------------
  public void Close()
  {
    _autoHideEnabled = false;
    _destroyOnAnimationFinish = true;
    // When the window is shown, the roll-off calls OnHideFinish on completion, and that method
    // sees the destroy flag set above. When it is hidden, no animation runs, so OnHideFinish is
    // called directly.
    if (_show)
    {
      Show(false);
    }
    else
    {
      OnHideFinish();
    }
  }

  //-----------------------------------------------------------------------------
  void OnContinueButtonTapped()
  {
    // Close runs first, so ContinueTapped handlers see a window that is already closing.
    Close();
    LangUtils.InvokeEvent( ContinueTapped );
  }

  //-----------------------------------------------------------------------------
  void Update()
  {
    // Example: Show(3) keeps the window up for about 3 seconds of frame time, then clamps the
    // counter to 0 and hides it once.
    if (_showTime > 0)
    {
      _showTime -= Time.deltaTime;
      
      if (_showTime < 0)
      {
        _showTime = 0;
        Show(false);
      }
    }

    // Auto-hide starts only after the timed display ends. While a touch or the left mouse button
    // is held, hiding is requested each frame and the idle counter stays at 0. Once input has been
    // absent for more than timeout seconds (2.5 by default), the window is shown again and the
    // count restarts.
    if (_autoHideEnabled && _showTime <= 0)
    {
      if (Input.touchCount > 0 || Input.GetMouseButton(0))
      {
        _currentTimeout = 0;
        
        Show(false);
      }
      else 
      {
        _currentTimeout += Time.deltaTime;
      }
      
      if (_currentTimeout > timeout)
      {
        Show(true);
        _currentTimeout = 0;
      }
    }

  }

  //-----------------------------------------------------------------------------
  void OnHideFinish()
  {
    // Every finished hide restarts the idle count, so the re-show delay is measured from the end
    // of the hide.
    _currentTimeout = 0;
    if (_destroyOnAnimationFinish)
    {
      LangUtils.InvokeEvent(WindowDestroyed);
      Destroy(this.gameObject);
    }
  }

  //-----------------------------------------------------------------------------
  void Show(bool show)
  {
    // Only a change of state reaches the roller, so the per-frame calls from Update do not restart
    // the animation.
    if (_show != show)
    {
      _show = show;
      
      if (show)
      {
        // The roll-on finish is given an empty handler, so nothing follows it.
        showHidePanel.RollOn(delegate() {});
      }
      else
      {
        showHidePanel.RollOff(OnHideFinish);
      }
    }
  }
}
