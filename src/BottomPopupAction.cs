/*
 * A game action that puts a BottomPopup at the bottom edge of the UI camera and finishes when the
 * popup's window is destroyed. If a popup is already showing, its content is replaced and its
 * countdown restarted instead of creating a new one.
 */
using UnityEngine;

public class BottomPopupAction : GameAction
{
	public class Profile
	{
		/// <summary>
		/// Stays null when the constructor is given a null camera.
		/// </summary>
		private Camera _uiCamera;

		public float showTime;

		public string heroPortrait;

		public string title = "Popup!";

		public string description = "This is a message carefully written for popup window. Enjoy!";

		public Camera uiCamera
		{
			get
			{
				return _uiCamera;
			}
		}

		public Profile(Camera uiCamera)
		{
			if (uiCamera == null)
			{
				return;
			}
			_uiCamera = uiCamera;
		}
	}

	private BottomPopup _bottomPopup;

	private Profile pfl;

	public BottomPopupAction(Profile profile)
	{
		pfl = profile;
	}

	public override void Start()
	{
		base.Start();
		_bottomPopup = (BottomPopup)Object.FindObjectOfType(typeof(BottomPopup));
		// A new popup is created when none exists or the existing one is already rolling off. It
		// has no auto-hide and closes on the continue tap.
		if (_bottomPopup == null || (_bottomPopup != null && !_bottomPopup.readable))
		{
			GameObject gameObject = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "BottomPopup");
			_bottomPopup = gameObject.GetComponent<BottomPopup>();
			_bottomPopup.SetBehaviour(false, true);
			_bottomPopup.SetContent(pfl.title, pfl.description, pfl.heroPortrait);
			gameObject.transform.parent = pfl.uiCamera.transform;
			// Parented to the UI camera and moved down by the orthographic half-height, so its
			// origin sits on the bottom edge. With a size of 5 it is placed at (0, -5, 10).
			gameObject.transform.localPosition = new Vector3(0f, 0f - pfl.uiCamera.orthographicSize, 10f);
			_bottomPopup.Show(pfl.showTime);
		}
		else
		{
			_bottomPopup.SetContent(pfl.title, pfl.description, pfl.heroPortrait);
			_bottomPopup.SetNewTime(pfl.showTime);
		}
		_bottomPopup.WindowDestroyed += WindowClosed;
	}

	/// <summary>
	/// If the action is released while still running, the window is destroyed directly; that path
	/// does not raise WindowDestroyed.
	/// </summary>
	protected override void Release()
	{
		if (actionState == ActionState.Started && (_bottomPopup != null))
		{
			_bottomPopup.TerminateWnd();
		}
		base.Release();
	}

	private void WindowClosed()
	{
		Finish();
	}
}
