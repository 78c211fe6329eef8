using UnityEngine;

/// <summary>
/// Shows the tutorial finger on the UI camera until the action is terminated; it never finishes
/// by itself. The finger either taps at one point (flashing once a second) or, with a finish
/// position, drags from the start to it over and over. Times run on real time, so the finger
/// also moves while the game is paused.
/// </summary>
public class ActionTutorialFinger : GameAction
{
	public class Params
	{
		private Camera _uiCamera;
		private Vector3 _position;
		private IPositionHandler _positionHandler;

		/// <summary>
		/// Camera that sees the world positions of the position handlers.
		/// </summary>
		public Camera camera3d;
		/// <summary>
		/// Where a drag ends, a world position seen by camera3d; null for a tap.
		/// </summary>
		public IPositionHandler finishPosHandler;
		/// <summary>
		/// The finger hides while the screen is touched and comes back after a while without touches.
		/// </summary>
		public bool autoHide = false;
		/// <summary>
		/// Added to the finger's depth in front of the UI camera; negative brings it nearer.
		/// </summary>
		public float zShift = 0.0f;

		/// <summary>
		/// Starts at a position in the UI camera's space, such as a button's.
		/// </summary>
		public Params(Camera uiCamera, Vector3 position)
		{
			_uiCamera = uiCamera;
			_position = position;
		}

		/// <summary>
		/// Starts at the world position the handler gives, such as an actor's, seen by camera3d.
		/// </summary>
		public Params(Camera uiCamera, IPositionHandler positionHandler)
		{
			_uiCamera = uiCamera;
			_positionHandler = positionHandler;
		}

		public Camera uiCamera
		{
			get { return _uiCamera; }
		}

		public Vector3 position
		{
			get { return _position; }
		}

		public IPositionHandler positionHandler
		{
			get { return _positionHandler; }
		}
	}

	/// <summary>
	/// Seconds between the flashes of a tapping finger.
	/// </summary>
	private const float TAP_PERIOD = 1.0f;
	/// <summary>
	/// Seconds the finger waits at the end of a drag before starting the next one.
	/// </summary>
	private const float DRAG_PAUSE = 0.5f;
	/// <summary>
	/// Seconds without touches after which an auto-hidden finger shows again.
	/// </summary>
	private const float AUTO_HIDE_TIMEOUT = 2.0f;

	private App _app;
	private Params _params;

	private GameObject _prefab;
	private GameObject _fingerObject;
	private TutorialFinger _finger;
	private bool _shown;

	private float _lastTime;
	private float _waitLeft;
	private bool _hidden;
	private float _hiddenTime;

	public ActionTutorialFinger(App app, Params parameters)
	{
		_app = app;
		_params = parameters;
	}

	public override void Start()
	{
		base.Start();

		_prefab = AssetBundlesUtils.LoadPrefab(App.uiPath + "TutorialFinger");
		_fingerObject = GameObjectCache.Instantiate(_prefab);
		_finger = _fingerObject.GetComponent<TutorialFinger>();
		_finger.zShift = _params.zShift;
		_finger.camera3d = _params.camera3d;
		_finger.cameraUI = _params.uiCamera;
		_finger.onPause = false;
		_finger.DestinationReached += Handle_DestinationReached;

		_lastTime = Time.realtimeSinceStartup;
		_hidden = false;
		_hiddenTime = 0.0f;
		Restart();

		_app.unityApplication.OnUpdate += Handle_Update;
		_shown = true;
	}

	/// <summary>
	/// Puts the finger at the start, then sends it towards the finish or flashes it.
	/// </summary>
	private void Restart()
	{
		if (_params.positionHandler != null)
			_finger.Set3dPosition(_params.positionHandler.GetPosition());
		else
			_finger.SetUIPosition(_params.position);

		if (_params.finishPosHandler != null)
		{
			_finger.Set3dDestination(_params.finishPosHandler.GetPosition());
			_waitLeft = 0.0f;
		}
		else
		{
			_finger.Flash();
			_waitLeft = TAP_PERIOD;
		}
	}

	private void Handle_DestinationReached()
	{
		_waitLeft = DRAG_PAUSE;
	}

	private void Handle_Update()
	{
		float time = Time.realtimeSinceStartup;
		float dt = time - _lastTime;
		_lastTime = time;

		if (_params.autoHide && UpdateAutoHide(dt))
			return;

		// A tap is repeated each period; a drag starts again after its pause at the finish.
		if (_waitLeft > 0.0f)
		{
			_waitLeft -= dt;
			if (_waitLeft <= 0.0f)
				Restart();
		}
	}

	/// <summary>
	/// Hides the finger on a touch and shows it again, from the start, after a while without
	/// touches. Returns true while it is hidden.
	/// </summary>
	private bool UpdateAutoHide(float dt)
	{
		if (Input.touchCount > 0 || Input.GetMouseButton(0))
		{
			_hiddenTime = 0.0f;
			if (!_hidden)
			{
				_hidden = true;
				UnityUtils.SetVisible(_fingerObject, false);
			}
			return true;
		}

		if (_hidden)
		{
			_hiddenTime += dt;
			if (_hiddenTime <= AUTO_HIDE_TIMEOUT)
				return true;

			_hidden = false;
			UnityUtils.SetVisible(_fingerObject, true);
			Restart();
		}
		return false;
	}

	/// <summary>
	/// Runs once: a second Terminate, or Terminate after the finger's scene is gone, does nothing
	/// more.
	/// </summary>
	protected override void Release()
	{
		if (_shown)
		{
			_shown = false;
			_app.unityApplication.OnUpdate -= Handle_Update;
			if (_fingerObject != null)
			{
				_finger.DestinationReached -= Handle_DestinationReached;
				_fingerObject.transform.parent = null;
				GameObjectCache.Destroy(_prefab, _fingerObject);
			}
			_fingerObject = null;
			_finger = null;
		}
		base.Release();
	}
}
