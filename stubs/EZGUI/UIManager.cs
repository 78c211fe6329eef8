// Stand-in for the EZGUI UI package: the singleton that turns touches and the mouse into input for the UI object under the pointer.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each frame reads the touches (or, on a device that has shown no touch, mouse button 0) and,
/// for each pointer, casts a ray through the cameras (nearest-drawn first) to find the UI object
/// whose collider is under it. The object pressed gets PRESS, DRAG while the pointer moves, and
/// on release TAP (released over it without having moved past dragThreshold), RELEASE (released
/// over it after moving) or RELEASE_OFF (released elsewhere). A draggable control is dragged once
/// the pointer moves past dragThreshold.
/// </summary>
public class UIManager : MonoBehaviour
{
	private class Pointer
	{
		public int fingerId;
		public bool active;
		public bool isTap;
		public POINTER_INFO info;
	}

	private static UIManager s_Instance;

	public bool blockInput;
	public float dragThreshold = 8f;

	private List<Pointer> pointers = new List<Pointer>();
	private bool touchSeen;

	public static UIManager instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = (UIManager)FindObjectOfType(typeof(UIManager));
			}
			return s_Instance;
		}
	}

	public static bool Exists()
	{
		return s_Instance != null;
	}

	protected virtual void Awake()
	{
		if (s_Instance == null)
		{
			s_Instance = this;
		}
	}

	protected virtual void OnDestroy()
	{
		if (s_Instance == this)
		{
			s_Instance = null;
		}
	}

	public int PointerCount
	{
		get { return pointers.Count; }
	}

	/// <summary>
	/// Forgets the object the pointer is on, so it gets no more input from this press.
	/// </summary>
	public void Detarget(int pointerIndex)
	{
		if (pointerIndex < 0 || pointerIndex >= pointers.Count)
		{
			return;
		}
		Pointer p = pointers[pointerIndex];
		AutoSpriteControlBase control = p.info.targetObj as AutoSpriteControlBase;
		if (control != null && control.IsDragging)
		{
			control.CancelDrag();
		}
		p.info.targetObj = null;
	}

	/// <summary>
	/// Whether a pointer is on a UI object now, or was released over one this frame.
	/// </summary>
	public bool DidAnyPointerHitUI()
	{
		foreach (Pointer p in pointers)
		{
			if (p.info.targetObj != null)
			{
				return true;
			}
		}
		return false;
	}

	protected virtual void Update()
	{
		foreach (Pointer p in pointers)
		{
			if (!p.active)
			{
				p.info.targetObj = null;
			}
		}
		if (blockInput)
		{
			return;
		}
		if (Input.touchCount > 0)
		{
			touchSeen = true;
		}
		if (touchSeen)
		{
			PollTouches();
		}
		else
		{
			Pointer mouse = PointerFor(-1);
			Vector3 pos = Input.mousePosition;
			bool down = Input.GetMouseButtonDown(0);
			bool up = Input.GetMouseButtonUp(0);
			if (down || up || Input.GetMouseButton(0))
			{
				ProcessPointer(mouse, pos, down, up);
			}
		}
	}

	private void PollTouches()
	{
		List<Pointer> seen = new List<Pointer>();
		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);
			Pointer p = PointerFor(touch.fingerId);
			seen.Add(p);
			bool down = touch.phase == TouchPhase.Began;
			bool up = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
			ProcessPointer(p, new Vector3(touch.position.x, touch.position.y, 0), down, up);
		}
		// A finger that went away unseen is released where it was last.
		foreach (Pointer p in pointers)
		{
			if (p.active && !seen.Contains(p))
			{
				ProcessPointer(p, p.info.devicePos, false, true);
			}
		}
	}

	private Pointer PointerFor(int fingerId)
	{
		foreach (Pointer p in pointers)
		{
			if (p.fingerId == fingerId)
			{
				return p;
			}
		}
		Pointer added = new Pointer();
		added.fingerId = fingerId;
		pointers.Add(added);
		return added;
	}

	private void ProcessPointer(Pointer p, Vector3 pos, bool down, bool up)
	{
		if (down)
		{
			p.active = true;
			p.isTap = true;
			p.info.devicePos = pos;
			p.info.origPos = pos;
			p.info.inputDelta = Vector3.zero;
			p.info.evt = POINTER_INFO.INPUT_EVENT.PRESS;
			p.info.targetObj = RaycastUI(pos, ref p.info);
			Deliver(p);
		}
		else if (p.active && pos != p.info.devicePos)
		{
			p.info.inputDelta = pos - p.info.devicePos;
			p.info.devicePos = pos;
			p.info.evt = POINTER_INFO.INPUT_EVENT.DRAG;
			AimRay(ref p.info);
			if ((pos - p.info.origPos).magnitude > dragThreshold)
			{
				p.isTap = false;
			}
			AutoSpriteControlBase control = p.info.targetObj as AutoSpriteControlBase;
			if (control != null && control.controlIsEnabled && control.IsDraggable)
			{
				if (!control.IsDragging && !p.isTap)
				{
					control.BeginDrag(p.info);
				}
				if (control.IsDragging)
				{
					control.DragUpdatePosition(p.info);
				}
			}
			Deliver(p);
		}
		if (up && p.active)
		{
			p.active = false;
			p.info.inputDelta = pos - p.info.devicePos;
			p.info.devicePos = pos;
			AutoSpriteControlBase control = p.info.targetObj as AutoSpriteControlBase;
			if (control != null && control.IsDragging)
			{
				AimRay(ref p.info);
				control.Drop(p.info);
			}
			POINTER_INFO probe = p.info;
			IUIObject under = RaycastUI(pos, ref probe);
			if (under != null && under == p.info.targetObj)
			{
				p.info.evt = p.isTap ? POINTER_INFO.INPUT_EVENT.TAP : POINTER_INFO.INPUT_EVENT.RELEASE;
			}
			else
			{
				p.info.evt = POINTER_INFO.INPUT_EVENT.RELEASE_OFF;
			}
			Deliver(p);
		}
	}

	private void Deliver(Pointer p)
	{
		if (p.info.targetObj != null)
		{
			p.info.targetObj.OnInput(p.info);
		}
	}

	/// <summary>
	/// The ray of the pointer's camera through its current position.
	/// </summary>
	private static void AimRay(ref POINTER_INFO info)
	{
		if (info.camera != null)
		{
			info.ray = info.camera.ScreenPointToRay(info.devicePos);
		}
	}

	/// <summary>
	/// Cameras nearest-drawn (highest depth) first.
	/// </summary>
	private static List<Camera> CamerasByDepth()
	{
		List<Camera> cameras = new List<Camera>(Camera.allCameras);
		cameras.Sort((a, b) => b.depth.CompareTo(a.depth));
		return cameras;
	}

	/// <summary>
	/// The UI object whose collider is first under the screen point, seen through the cameras in
	/// turn; the camera and ray that found it go into info. Hits outside a scroll list's viewable
	/// area don't count.
	/// </summary>
	private static IUIObject RaycastUI(Vector3 screenPos, ref POINTER_INFO info)
	{
		foreach (Camera cam in CamerasByDepth())
		{
			Ray ray = cam.ScreenPointToRay(screenPos);
			RaycastHit hit;
			if (!Physics.Raycast(ray, out hit, cam.farClipPlane, cam.cullingMask))
			{
				continue;
			}
			IUIObject obj = UIObjectOn(hit.collider.gameObject);
			if (obj == null)
			{
				continue;
			}
			info.camera = cam;
			info.ray = ray;
			obj = obj.GetControl(ref info);
			if (obj == null || !InListView(obj, hit.point))
			{
				return null;
			}
			return obj;
		}
		return null;
	}

	private static IUIObject UIObjectOn(GameObject go)
	{
		foreach (MonoBehaviour behaviour in go.GetComponents<MonoBehaviour>())
		{
			if (behaviour is IUIObject)
			{
				return (IUIObject)behaviour;
			}
		}
		return null;
	}

	private static bool InListView(IUIObject obj, Vector3 point)
	{
		IUIListObject item = obj.Container as IUIListObject;
		if (item == null || item.List == null)
		{
			return true;
		}
		return item.List.IsInView(point);
	}

	/// <summary>
	/// The first object in the mask under the screen point other than the dragged one, seen
	/// through the cameras in turn.
	/// </summary>
	internal static GameObject FindDropTarget(Vector3 screenPos, LayerMask mask, GameObject dragged)
	{
		foreach (Camera cam in CamerasByDepth())
		{
			Ray ray = cam.ScreenPointToRay(screenPos);
			foreach (RaycastHit hit in SortedHits(ray, cam.farClipPlane, mask))
			{
				if (hit.collider.gameObject != dragged && !hit.collider.transform.IsChildOf(dragged.transform))
				{
					return hit.collider.gameObject;
				}
			}
		}
		return null;
	}

	private static List<RaycastHit> SortedHits(Ray ray, float distance, LayerMask mask)
	{
		List<RaycastHit> hits = new List<RaycastHit>(Physics.RaycastAll(ray, distance, mask));
		hits.Sort((a, b) => a.distance.CompareTo(b.distance));
		return hits;
	}
}
