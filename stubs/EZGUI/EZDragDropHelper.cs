// Stand-in for the EZGUI UI package: the drag and drop state and delegates that a control keeps.
using UnityEngine;

/// <summary>
/// Moves its host with the pointer while it is dragged, finds what lies under the pointer as the
/// drop target and tells the host's delegates of each step.
/// </summary>
public class EZDragDropHelper
{
	public delegate void DragDrop_InternalDelegate(ref POINTER_INFO ptr);

	private IUIObject host;
	private EZDragDropDelegate dragDropDelegate;
	private DragDrop_InternalDelegate dragDropInternalDelegate;
	private Vector3 dragOrigin;
	private Plane dragPlane;
	public LayerMask DropMask { get; set; }
	public bool IsDraggable { get; set; }
	public float DragOffset { get; set; }
	public EZAnimation.EASING_TYPE CancelDragEasing { get; set; }
	public bool IsDragging { get; set; }
	public GameObject DropTarget { get; set; }
	public bool DropHandled { get; set; }

	public EZDragDropHelper(IUIObject h)
	{
		host = h;
		DropMask = -1;
		CancelDragEasing = EZAnimation.EASING_TYPE.Default;
	}

	/// <summary>
	/// Starts dragging: remembers where the host was, so a cancelled drag puts it back.
	/// </summary>
	internal void BeginDrag(POINTER_INFO ptr)
	{
		IsDragging = true;
		DropHandled = false;
		DropTarget = null;
		dragOrigin = host.transform.position;
		Vector3 normal = ptr.camera != null ? -ptr.camera.transform.forward : Vector3.back;
		dragPlane = new Plane(normal, dragOrigin);
		OnEZDragDrop_Internal(new EZDragDropParams(EZDragDropEvent.Begin, host, ptr));
	}

	/// <summary>
	/// Puts the host under the pointer, DragOffset nearer the camera, and takes the first collider
	/// in DropMask under the pointer (other than the host's own) as the drop target.
	/// </summary>
	public void DragUpdatePosition(POINTER_INFO ptr)
	{
		float dist;
		if (dragPlane.Raycast(ptr.ray, out dist))
		{
			host.transform.position = ptr.ray.GetPoint(dist) - ptr.ray.direction * DragOffset;
		}
		GameObject target = UIManager.FindDropTarget(ptr.devicePos, DropMask, host.gameObject);
		if (target != DropTarget)
		{
			if (DropTarget != null)
			{
				OnEZDragDrop_Internal(new EZDragDropParams(EZDragDropEvent.DragExit, host, ptr));
			}
			DropTarget = target;
			if (target != null)
			{
				OnEZDragDrop_Internal(new EZDragDropParams(EZDragDropEvent.DragEnter, host, ptr));
			}
		}
		OnEZDragDrop_Internal(new EZDragDropParams(EZDragDropEvent.Update, host, ptr));
	}

	/// <summary>
	/// Ends the drag at pointer release: a drop when there is a target, then a cancel unless the
	/// drop was handled.
	/// </summary>
	internal void Drop(POINTER_INFO ptr)
	{
		if (!IsDragging)
		{
			return;
		}
		if (DropTarget != null)
		{
			OnEZDragDrop_Internal(new EZDragDropParams(EZDragDropEvent.Dropped, host, ptr));
			DropTarget.SendMessage("OnEZDragDrop", new EZDragDropParams(EZDragDropEvent.Dropped, host, ptr), SendMessageOptions.DontRequireReceiver);
			if (DropHandled)
			{
				IsDragging = false;
				DropTarget = null;
				return;
			}
		}
		// A drop that nobody took (DropHandled still false) puts the object back, as a cancel does.
		CancelDrag(ptr);
	}

	public void CancelDrag()
	{
		CancelDrag(new POINTER_INFO());
	}

	private void CancelDrag(POINTER_INFO ptr)
	{
		if (!IsDragging)
		{
			return;
		}
		IsDragging = false;
		DropTarget = null;
		OnEZDragDrop_Internal(new EZDragDropParams(EZDragDropEvent.Cancelled, host, ptr));
		host.transform.position = dragOrigin;
		OnEZDragDrop_Internal(new EZDragDropParams(EZDragDropEvent.CancelDone, host, ptr));
	}

	public void OnEZDragDrop_Internal(EZDragDropParams parms)
	{
		if (dragDropInternalDelegate != null)
		{
			dragDropInternalDelegate(ref parms.ptr);
		}
		if (dragDropDelegate != null)
		{
			dragDropDelegate(parms);
		}
	}

	public void RemoveDragDropDelegate(EZDragDropDelegate del)
	{
		dragDropDelegate -= del;
	}

	public void SetDragDropDelegate(EZDragDropDelegate del)
	{
		dragDropDelegate = del;
	}
}
