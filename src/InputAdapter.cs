/*
 * Polls keyboard, mouse and touch input every frame and turns it into AppInput event objects
 * raised through OnAppInput: key downs and strokes, touch downs, taps, long presses, moves with
 * swipe detection, pinch or wheel zoom, and cursor moves. Update runs keyboard, then mouse, then
 * touch polling; mouse buttons and finger slots each keep up to three gestures in parallel arrays
 * indexed by button or slot. A subscriber may set OnUpdate, OnRelease or OnSwipeDetected on a
 * received object, and later frames invoke them on that same instance until the gesture ends. The
 * zoom object is shared by wheel and pinch handling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class InputAdapter : MonoBehaviour
{
	/// <summary>
	/// Milliseconds separating a tap or key stroke (shorter) from a long press.
	/// </summary>
	public int PressTimeMs = 700;
	/// <summary>
	/// Compared with move velocity: pixels per second for touches but pixels per millisecond for
	/// mouse moves, since mouse DeltaTime is in milliseconds.
	/// </summary>
	public float SwipeSpeedThreshold = 0.1f;
	/// <summary>
	/// Distance in pixels from the down position before a held touch or button becomes a move.
	/// </summary>
	public int MoveThreshold = 10;
	public System.Action<AppInput> OnAppInput;

	private InputCaps inputCaps;
	private List<KeyCode> knownKeys = new List<KeyCode>();
	private Dictionary<KeyCode, KeyDown> pressedKeys = new Dictionary<KeyCode, KeyDown>();

	// Mouse data
	TouchDown[] mb_touchDown = new TouchDown[3];
	TouchMove[] mb_touchMove = new TouchMove[3];
	TouchPress[] mb_touchPress = new TouchPress[3];

	private CursorMove m_cursorMove;
	
	// Touch data
	TouchDown[] sr_touchDown = new TouchDown[3];
	TouchMove[] sr_touchMove = new TouchMove[3];
	TouchPress[] sr_touchPress = new TouchPress[3];
	
	private TouchZoom sr_touchZoom;

	public InputCaps InputCaps { get { return this.inputCaps; } }

	public void Awake()
	{
		var platform = Application.platform;
		// Mouse support is decided by platform alone: editor, player and web player on OS X and
		// Windows.
		inputCaps.HasMouse = platform == RuntimePlatform.OSXDashboardPlayer || platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.OSXPlayer || platform == RuntimePlatform.OSXWebPlayer || platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.WindowsPlayer || platform == RuntimePlatform.WindowsWebPlayer;
		inputCaps.HasMiddleMouseBotton = platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.WindowsPlayer || platform == RuntimePlatform.WindowsWebPlayer;
		inputCaps.HasSensor = platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
		inputCaps.HasGyroscope = SystemInfo.supportsGyroscope;
		
		inputCaps.HasTouchPad = AndroidInput.secondaryTouchEnabled;
		
		// Reset the tracked finger ids
		this.OnApplicationPause(false);

		inputCaps.HasGyroscope        = SystemInfo.supportsGyroscope;
		inputCaps.HasMultiTouchSensor = Input.multiTouchEnabled;
	}

	public void Update()
	{
		this.SyncKeyboard();
		this.SyncMouse();
		this.SyncSensors();
	}

	public void RegisterKeys(KeyCode[] keys)
	{
		// Union drops duplicates, so keys registered here are never listed twice; RegisterKey adds
		// without that check, and a key listed twice raises KeyDown twice per press.
		this.knownKeys = keys.Union(this.knownKeys).ToList();
	}

	public void RegisterKey(KeyCode key)
	{
		this.knownKeys.Add(key);
	}

	public int GetCurrentTouchesCount()
	{
		if (inputCaps.HasMouse)
		{
			// With a mouse, counts buttons holding an active TouchDown rather than touches.
			return this.mb_touchDown.Count(i => i != null);
		}

		return Input.touchCount;
	}

	/// <summary>
	/// Maps each of three touch slots to a Unity fingerId, or -1 when the slot is free.
	/// </summary>
	int[] _fingerIds = new int[3];
	
	int GetFingerIndex(int fingerId)
	{
		// Returns the slot already holding fingerId, else the first free slot, else -1: with slots
		// {5, -1, -1}, finger 5 gives 0 and finger 7 gives 1.
		int freeFingerIndex = -1;
		for (int i = 0; i < _fingerIds.Length; ++i)
		{
			if (_fingerIds[i] == fingerId)
				return i;
			if (_fingerIds[i] == -1 && freeFingerIndex == -1)
				freeFingerIndex = i;
		}
		return freeFingerIndex;
	}
	
	/// <summary>
	/// Called by Unity on pause and resume, and from Awake; marks every finger slot free.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		for (int i = 0; i < 3;)
			_fingerIds[i++] = -1;
	}

	private void SyncSensors()
	{
		if(!inputCaps.HasSensor)
			return;
		
		var touches = Input.touches;
		foreach(var t in touches)
		{
			int fi = GetFingerIndex(t.fingerId);
			// A fourth simultaneous finger finds no free slot and is ignored for its whole life.
			if (fi < 0)
				continue;

			_fingerIds[fi] = t.fingerId;

			if (t.phase == TouchPhase.Began)
			{
				sr_touchDown[fi] = new TouchDown 
				{ 
					Position = t.position,
					Src = InputSrc.Finger1 + fi
				};

				LangUtils.InvokeEvent(OnAppInput, sr_touchDown[fi]);
			}

			if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
			{
				// Release zoom if one of fingers is raised
				if (sr_touchZoom != null && Input.touchCount == 2)
				{
					LangUtils.InvokeEvent(sr_touchZoom.OnRelease, sr_touchZoom);
					sr_touchZoom = null;
				}

				// Fire a touchTap if touch end is too fast comparated
				// to "PressTimeMs". Raise the touchDown.OnRelease in any case.
				if (sr_touchDown[fi] != null)
				{
					if (sr_touchMove[fi] == null && sr_touchDown[fi] != null)
					{
						double pressDurationMs = (DateTime.Now - sr_touchDown[fi].Time).TotalMilliseconds;
						// Canceled touches never give a tap; with the default 700, an Ended touch
						// released after 300 ms does.
						if (pressDurationMs < PressTimeMs && t.phase == TouchPhase.Ended)
						{
							var tap = new TouchTap 
							{ 
								Position = t.position,
								Src = InputSrc.Finger1 + fi
							};
							LangUtils.InvokeEvent(OnAppInput, tap);
						}
					}

					LangUtils.InvokeEvent(sr_touchDown[fi].OnRelease, sr_touchDown[fi]);
					sr_touchDown[fi] = null;
				}

				// If the eliminated touch is not only of "move" type, raise the event
				if (sr_touchMove[fi] != null)
				{
					LangUtils.InvokeEvent(sr_touchMove[fi].OnRelease, sr_touchMove[fi]);
					sr_touchMove[fi] = null;
				}

				// Clean the "long press"
				sr_touchPress[fi] = null;
				_fingerIds[fi] = -1;
			}

			if (t.phase == TouchPhase.Moved)
			{
				if (sr_touchDown[fi] != null)
				{
					sr_touchDown[fi].Position2 = t.position;
				}

				// Check if moving
				if (sr_touchDown[fi] != null && sr_touchMove[fi] == null)
				{
					// Position2 holds the latest position, so this is the total drift since
					// touch-down; with MoveThreshold 10 a drift of (6, 8) has length exactly 10
					// and is not yet a move.
					var dt = sr_touchDown[fi].Position2 - sr_touchDown[fi].Position;
					if (dt.magnitude > MoveThreshold)
					{
						// Generate the move event for the current touch - and the first one
						sr_touchMove[fi] = new TouchMove 
						{ 
							Position = t.position,
							Src = InputSrc.Finger1 + fi
						};

						LangUtils.InvokeEvent(OnAppInput, sr_touchMove[fi]);
					}
				}

				// 2. Update the movement data
				if (sr_touchMove[fi] != null)
				{
					var tm = sr_touchMove[fi];
					tm.Position = t.position;
					// deltaTime is Unity's seconds since the touch last changed, so Velocity is
					// pixels per second; a zero deltaTime keeps the previous Velocity.
					tm.Delta = t.deltaPosition;
					tm.DeltaTime = t.deltaTime;
					tm.LastTime = DateTime.Now;

					if (tm.DeltaTime != 0)
						tm.Velocity = tm.Delta / tm.DeltaTime;

					LangUtils.InvokeEvent(tm.OnUpdate, tm);

					// Swipe fires at most once per move, on the first frame the velocity exceeds
					// the threshold.
					if (tm.Velocity.magnitude > SwipeSpeedThreshold && !sr_touchMove[fi].Swipe)
					{
						sr_touchMove[fi].Swipe = true;
						LangUtils.InvokeEvent(sr_touchMove[fi].OnSwipeDetected, sr_touchMove[fi]);
					}
				}

				// 3. Detect pinch open / close
				if (sr_touchMove[fi] != null && Input.touchCount == 2)
				{
					if (sr_touchZoom != null)
					{
						int fi1 = sr_touchZoom.Finger1;
						int fi2 = sr_touchZoom.Finger2;

						if (sr_touchDown[fi1] == null || sr_touchDown[fi2] == null)
						{
							continue;
						}

						Vector2 pos1, pos2;
						pos1 = sr_touchDown[fi1].Position;
						pos2 = sr_touchDown[fi2].Position;

						if (sr_touchMove[fi1] != null)
							pos1 = sr_touchMove[fi1].Position;
						if (sr_touchMove[fi2] != null)
							pos2 = sr_touchMove[fi2].Position;

						// Position must be updated in case of real multitouch in movile devices
						float distance = (pos2 - pos1).magnitude;
						// Delta is the change since the previous update: 100 pixels apart before
						// and 130 now gives 30, positive when the fingers spread.
						float lastDistance = sr_touchZoom.CurrentDistance;
						
						sr_touchZoom.CurrentDistance = distance;
						sr_touchZoom.Delta = distance - lastDistance;
						
						LangUtils.InvokeEvent(sr_touchZoom.OnUpdate, sr_touchZoom);
					}

					// Zoom is a combination of move + move, due to the second move is not
					// evented with TouchMove
					if (sr_touchZoom == null)
					{
						// Get second touch press
						int pressFI = fi;
						
						// Picks another slot holding a TouchDown, the highest index if several; if
						// none exists pressFI stays fi and no zoom starts.
						for (int rfi = 0; rfi < 3; ++rfi)
						{
							if (sr_touchDown[rfi] != null && rfi != fi)
								pressFI = rfi;
						}
						
						if (fi == pressFI)
						{
							continue;
						}
						
						if (sr_touchDown[pressFI] == null)
						{
							continue;
						}
						
						var pos1 = sr_touchMove[fi].Position;
						var pos2 = sr_touchDown[pressFI].Position;
						
						if (sr_touchMove[pressFI] != null)
						{
							pos2 = sr_touchMove[pressFI].Position;
						}
						
						float fingerDistance = (pos2 - pos1).magnitude;
						
						// Finger1 is the moving slot and Finger2 the other; both distances start
						// equal, so later Deltas are measured from this point.
						sr_touchZoom = new TouchZoom
						{
							Finger1 = fi,
							Finger2 = pressFI,
							CurrentDistance = fingerDistance,
							OriginalDistance = fingerDistance,
						};
						
						LangUtils.InvokeEvent(OnAppInput, sr_touchZoom);
					}
				}
			}
			
			// Checked on every frame the touch is reported, so a still finger held past
			// PressTimeMs raises one TouchPress; becoming a move first prevents it.
			if (sr_touchPress[fi] == null && sr_touchDown[fi] != null && sr_touchMove[fi] == null)
			{
				// Check if long press is generated
				var ms = (DateTime.Now - sr_touchDown[fi].Time).TotalMilliseconds;
				if (ms > PressTimeMs)
				{
					sr_touchPress[fi] = new TouchPress 
					{ 
						Position = t.position,
						Src = InputSrc.Finger1 + fi
					};
					
					LangUtils.InvokeEvent(OnAppInput, sr_touchPress[fi]);
				}
			}
		}
	}

	private void SyncMouse()
	{
		if (!inputCaps.HasMouse)
			return;

		var pos = UnityUtils.VectorCut(Input.mousePosition);

		// Created and announced once, on the first polled frame; later changes arrive only through
		// its OnUpdate.
		if (m_cursorMove == null)
		{
			m_cursorMove = new CursorMove
			{
				Position = pos,
				Src = InputSrc.Mouse
			};

			LangUtils.InvokeEvent(OnAppInput, m_cursorMove);
		}

		var wheel = Input.GetAxis("Mouse ScrollWheel");
		if (wheel != 0)
		{
			// Each wheel step after the first sets Delta to ten times the axis value, e.g. 0.1
			// gives 1.
			if (sr_touchZoom != null)
			{
				sr_touchZoom.Delta = wheel * 10;
				LangUtils.InvokeEvent(sr_touchZoom.OnUpdate, sr_touchZoom);
			}

			// Checked after the update, so the step that creates the zoom only announces it, with
			// no OnUpdate.
			if (sr_touchZoom == null)
			{
				sr_touchZoom = new TouchZoom
				{
					Finger2 = 1
				};
				
				LangUtils.InvokeEvent(OnAppInput, sr_touchZoom);
			}
		}

		for (int rc = 0; rc < 3; ++rc)
		{
			if (Input.GetMouseButtonDown(rc))
			{
				mb_touchDown[rc] = new TouchDown 
				{ 
					Position = pos,
					Src = InputSrc.Mouse + rc
				};
				
				LangUtils.InvokeEvent(OnAppInput, mb_touchDown[rc]);
			}
			
			if (Input.GetMouseButtonUp(rc))
			{
				// Fire a touchTap if touch end is too fast comparated
				// to "PressTimeMs". Raise the touchDown.OnRelease in any case.
				if (mb_touchMove[rc] == null && mb_touchDown[rc] != null)
				{
					var ms = (int)(DateTime.Now - mb_touchDown[rc].Time).TotalMilliseconds;
					// Uses <= while touches use <, so a release at exactly PressTimeMs counts as a
					// tap only for the mouse.
					if (ms <= PressTimeMs)
					{
						var tap = new TouchTap 
						{ 
							Position = pos,
							Src = InputSrc.Mouse + rc
						};

						LangUtils.InvokeEvent(OnAppInput, tap);
					}
				}
				
				// If the eliminated touch is not only of "move" type, raise the event
				if (mb_touchMove[rc] != null)
				{
					LangUtils.InvokeEvent(mb_touchMove[rc].OnRelease, mb_touchMove[rc]);
					mb_touchMove[rc] = null;
				}
				
				if (mb_touchDown[rc] != null)
				{
					LangUtils.InvokeEvent(mb_touchDown[rc].OnRelease, mb_touchDown[rc]);
					mb_touchDown[rc] = null;
				}
				
				// Clean the "long press"
				mb_touchPress[rc] = null;
			}

			// m_cursorMove still holds the previous frame's position until after this loop, which
			// makes this comparison and the Delta below meaningful; updating it earlier would hide
			// every mouse move.
			if (m_cursorMove.Position != pos)
			{
				if (mb_touchDown[rc] != null)
				{
					mb_touchDown[rc].Position2 = pos;
				}

				// Check if moving
				if (mb_touchDown[rc] != null && mb_touchMove[rc] == null)
				{
					var dt = mb_touchDown[rc].Position2 - mb_touchDown[rc].Position;
					if (dt.magnitude > MoveThreshold)
					{
						// Generate the move event for the current touch - and the first one
						mb_touchMove[rc] = new TouchMove { 
							Position = pos,
							Src = InputSrc.Mouse + rc
						};

						LangUtils.InvokeEvent(OnAppInput, mb_touchMove[rc]);
					}
				}
				
				if (mb_touchMove[rc] != null)
				{
					var tm = mb_touchMove[rc];
					tm.Position = pos;
					tm.Delta = pos - m_cursorMove.Position;
					// On a move's first update LastTime is still the default DateTime, so
					// DeltaTime is huge and Velocity near zero; a swipe can fire only from the
					// next moving frame.
					tm.DeltaTime = (float)(DateTime.Now - tm.LastTime).TotalMilliseconds;
					tm.LastTime = DateTime.Now;

					if (tm.DeltaTime != 0)
						tm.Velocity = tm.Delta / tm.DeltaTime;

					LangUtils.InvokeEvent (tm.OnUpdate, tm);

					if (tm.Velocity.magnitude > SwipeSpeedThreshold && !mb_touchMove[rc].Swipe)
					{
						mb_touchMove[rc].Swipe = true;
						LangUtils.InvokeEvent(mb_touchMove[rc].OnSwipeDetected, mb_touchMove[rc]);
					}
				}
			}

			if (mb_touchDown[rc] != null && mb_touchMove[rc] == null)
			{
				var ms = (int)(DateTime.Now - mb_touchDown[rc].Time).TotalMilliseconds;
				// Raised once per hold, when the button has stayed down past PressTimeMs without
				// becoming a move.
				if ((ms > PressTimeMs) && mb_touchPress[rc] == null)
				{
					mb_touchPress[rc] = new TouchPress 
					{ 
						Position = pos,
						Src = InputSrc.Mouse + rc
					};

					LangUtils.InvokeEvent(OnAppInput, mb_touchPress[rc]);
				}
			}
		}
		
		if (m_cursorMove.Position != pos)
		{
			m_cursorMove.Position = pos;
			LangUtils.InvokeEvent(m_cursorMove.OnUpdate, m_cursorMove);
		}
	}

	private void SyncKeyboard()
	{
		foreach (KeyCode key in this.knownKeys)
		{
			if (Input.GetKeyDown(key))
			{
				var action = new KeyDown 
				{ 
					Key = key,
					Src = InputSrc.PCKeyboard
				};

				// A key already held keeps its first KeyDown object for release handling, while a
				// new KeyDown is still raised.
				if (!this.pressedKeys.ContainsKey(key))
				{
					this.pressedKeys.Add(key, action);
				}

				LangUtils.InvokeEvent(OnAppInput, action);
			}
		}

		List<KeyCode> keysToErase = null;
		foreach (KeyValuePair<KeyCode, KeyDown> kp in this.pressedKeys)
		{
			if (Input.GetKeyUp(kp.Key))
			{
				// A key released within PressTimeMs of that first KeyDown also yields a KeyStroke;
				// OnRelease fires either way.
				if ((DateTime.Now - kp.Value.Time).TotalMilliseconds < PressTimeMs)
				{
					var action = new KeyStroke { 
						Key = kp.Key,
						Src = InputSrc.PCKeyboard
					};

					LangUtils.InvokeEvent(OnAppInput, action);
				}

				if (keysToErase == null)
				{
					keysToErase = new List<KeyCode>(1);
				}

				keysToErase.Add(kp.Key);
				LangUtils.InvokeEvent(kp.Value.OnRelease, kp.Value);
			}
		}

		// Removal waits until after the loop because changing a Dictionary during foreach throws
		// InvalidOperationException.
		if (keysToErase != null)
		{
			keysToErase.ForEach(k => this.pressedKeys.Remove(k));
		}
	}
}

/// <summary>
/// Time is stamped at construction; tap, stroke and long-press durations are all measured from it.
/// </summary>
public abstract class AppInput
{
	public DateTime Time;
	public InputSrc Src;

	protected AppInput()
	{
		this.Time = DateTime.Now;
	}
}

public class KeyDown : AppInput
{
	public KeyCode Key;
	public System.Action<AppInput> OnRelease;
}

public class KeyStroke : AppInput
{
	public KeyCode Key;
}

public class TouchDown : AppInput
{
	public Vector2 Position;
	public Vector2 Position2;
	public System.Action<AppInput> OnRelease;
}

public class TouchTap : AppInput
{
	public Vector2 Position;
}

public class TouchSwipe : AppInput
{
	public Vector2 Position;
	public Vector2 Delta;
	public float DeltaTime;
	public DateTime LastTime;
	public Vector2 Velocity;
	public System.Action<AppInput> OnUpdate;
	public System.Action<AppInput> OnRelease;
}

public class TouchPress : AppInput
{
	public Vector2 Position;
}

public class TouchMove : AppInput
{
	public Vector2 Position;
	public Vector2 Delta;
	public float DeltaTime;
	public DateTime LastTime;
	public Vector2 Velocity;
	public System.Action<AppInput> OnUpdate;
	public System.Action<AppInput> OnRelease;
	public bool Swipe;
	public System.Action<AppInput> OnSwipeDetected;
}

public class TouchZoom : AppInput
{
	/// <summary>
	/// Slot indexes into the finger arrays; the wheel zoom sets only Finger2, to 1.
	/// </summary>
	public int Finger1;
	public int Finger2;
	public float OriginalDistance;
	public float CurrentDistance;
	public float Delta;
	public System.Action<AppInput> OnUpdate;
	public System.Action<AppInput> OnRelease;
}

public class CursorMove : AppInput
{
	public Vector2 Position;
	public System.Action<AppInput> OnUpdate;
}
