/*
 * Game action that shows a TutorialWindow at the bottom edge of the params' UI camera. Start
 * configures, fills and shows the window, and finishes the action when the window reports a
 * continue tap. Terminate closes the window. With finishinstantly it terminates at once; otherwise
 * base termination waits for the window's WindowDestroyed event.
 */
using UnityEngine;

public class TutorialAction : GameAction
{
	public class TutorialWindowParams
	{
		private Camera _uiCamera;
		
		public string title = "Tutorial";
		public string description = "this window shows, that tutorial windows mechanism works properly";
		public float showTime = 0.0f;
		public string heroRefID = string.Empty;
		public bool autoHide = false;
		public string texturePath = string.Empty;
		public bool closeOnContinueTap = false;
		
		public bool finishinstantly = false;
		
		public TutorialWindowParams(Camera uiCamera)
		{
			if (uiCamera == null)
				return;
			
			_uiCamera = uiCamera;
		}

		public Camera uiCamera
		{
			get {return _uiCamera;}
		}
	}
	
	private TutorialWindow		_tutorialWindow;
	private float				_showTime = 0.0f;
	
	private App					_app;
	
	private TutorialWindowParams _windowParams;
	
	public TutorialAction(TutorialWindowParams windowParams)
	{
		_windowParams = windowParams;
	}
	public TutorialAction(App app, TutorialWindowParams windowParams)
	{
		_windowParams = windowParams;
		_app = app;
	}
	
	/// <summary>
	/// Valid only between Start and Terminate, since _tutorialWindow is null outside that span.
	/// </summary>
	public ButtonProcessor lockButton
	{
		get {return _tutorialWindow.continueButton.GetComponent<ButtonProcessor>();}
	}
	public TutorialWindow window
	{
		get {return _tutorialWindow;}
	}
	
	public override void Start()
	{
		base.Start();

		var prefab = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "TutorialWindow");
		_tutorialWindow = prefab.GetComponent<TutorialWindow>();
		_tutorialWindow.SetBehaviour(_windowParams.autoHide, _windowParams.closeOnContinueTap);
		_tutorialWindow.SetContent(_windowParams.title, _windowParams.description, _windowParams.heroRefID);
		
		_showTime = _windowParams.showTime;
		
		// With no App, a fixed depth of 60 is used; otherwise 7.5 is subtracted from the dialog
		// queue depth, as in ShowTipAction.
		float depth = _app == null ? 60.0f : _app.dialogsQueue.depth + -7.5f; 
			
		prefab.transform.parent = _windowParams.uiCamera.transform;
		// -orthographicSize is the camera's bottom edge. Example: size 640 puts the window's
		// origin at y -640.
		prefab.transform.localPosition = new Vector3(0.0f, -_windowParams.uiCamera.orthographicSize, depth);

		_tutorialWindow.Show(_showTime);
		
		_tutorialWindow.ContinueTapped += WindowClosed;
	}
	public override void Terminate()
	{
		if (_windowParams.finishinstantly)
			base.Terminate();
		else if(_tutorialWindow != null)
		{
			// Subscribing before Close ensures the destroy notification is not missed.
			_tutorialWindow.WindowDestroyed += TerminateLater;
		}

		if(_tutorialWindow != null)
		{
			_tutorialWindow.Close();
			// Clearing the reference keeps a repeated Terminate from closing the window twice.
			_tutorialWindow = null;
		}
	}
	void TerminateLater()
	{
		base.Terminate();
	}
	
	private void WindowClosed()
	{
		Finish();
	}
}
