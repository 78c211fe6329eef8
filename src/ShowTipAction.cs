/*
 * Shows a TipWindow as a game action. Start loads the window prefab, parents it to the profile's
 * UI camera at a computed depth, configures it and shows it. Start also listens for the window's
 * tap-to-continue and for the app's per-frame update. A continue tap hides the window and finishes
 * the action once the hide roll completes. With hideOnTap set, touch or mouse input hides the
 * window, and it shows again after hideOnTapTime seconds without input. Release detaches the
 * update handler and destroys the window object.
 */
using System;
using UnityEngine;

public class ShowTipAction : GameAction
{
	private TipWindow	_tipWindow;
	private Profile		_profile;
	
	private float		_hidedTime = 0.0f;
	
	private App			_app;
	
	public class Profile
	{
		private Camera _uiCamera;
		
		public string	title;
		public string	description;
		public string	portraitTexturePath = string.Empty;
		
		public TipWindow.Align align = TipWindow.Align.BOTTOM;
		
		public bool 	hideOnTap = false;
		public float	hideOnTapTime = 2.0f;
		public bool		enableTapToContinue = false;
		
		public float	rollTime = 0.5f;
		/// <summary>
		/// -1 makes Start place the window relative to the dialog queue depth; any other value
		/// gives a fixed depth.
		/// </summary>
		public int		dialogsCount = -1;
		
		/// <summary>
		/// Start reads uiCamera.transform, so the action needs a non-null camera here.
		/// </summary>
		public Profile(Camera uiCamera)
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
	
	public ShowTipAction(App app, Profile profile)
	{
		_profile = profile;
		_app = app;
	}
	
	public override void Start()
	{
		base.Start();
		
		var prefab = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "TipWindow");
		
		float depth = _app.dialogsQueue.depth + -7.5f;
		
		// Example: dialogsCount 2 gives depth (2 + 0.5) * -10 = -25.
		if (_profile.dialogsCount != -1)
		{
			depth = (_profile.dialogsCount + 0.5f) * -10f;
		}
			
		
		prefab.transform.parent = _profile.uiCamera.transform;
		prefab.transform.localPosition = new Vector3(0.0f, 0.0f, depth);
		
		_tipWindow = prefab.GetComponent<TipWindow>();
		_tipWindow.SetBehaviour(_profile.align, _profile.enableTapToContinue, _profile.rollTime);
		_tipWindow.SetContent(_profile.title, _profile.description, _profile.portraitTexturePath);

		_tipWindow.TapToContinuePressed += WindowTap_Handler;

		_tipWindow.Show();
		
		// This subscribes to the update event; Release unsubscribes it.
		App.Instance().unityApplication.OnUpdate += Handle_Update;
	}
	
	void WindowTap_Handler()
	{
		_tipWindow.Hide();
		// Hide only starts a roll and reports its end later through the callback, so subscribing
		// after the call still catches that end.
		_tipWindow.OnHideFinish += Finish;
	}
	
	void Handle_Update ()
	{
		if (_profile.hideOnTap)
		{
			// The timer stops growing once it passes the threshold.
			if (_hidedTime <= _profile.hideOnTapTime)
				_hidedTime += Time.deltaTime;
					
			// Each frame with a touch or a held left mouse button restarts the countdown.
			if ((Input.touchCount > 0) || (Input.GetMouseButton(0)))
			{
				_tipWindow.Hide();
				_hidedTime = 0.0f;
			}
	
			// Example: with hideOnTapTime 2.0, the window rolls back in about two seconds after
			// the last input.
			if (_hidedTime > _profile.hideOnTapTime)
			{
				if (!_tipWindow.shown)
				_tipWindow.Show();
			}
		}
	}
	
	protected override void Release()
	{	
		base.Release();
		App.Instance().unityApplication.OnUpdate -= Handle_Update;
		// DestroyImmediate removes the window within this call rather than at the end of the
		// frame.
		UnityEngine.Object.DestroyImmediate(_tipWindow.gameObject);
	}
}
