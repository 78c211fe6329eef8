// Stand-in for the EZGUI UI package: a list item that holds other controls and sprites as its children.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ScanChildren makes the item the container of the controls below it (so their drags reach the
/// list) and measures the item from its sprites and texts.
/// </summary>
public class UIListItemContainer : MonoBehaviour, IUIListObject, IUIContainer
{
	protected Vector2 topLeftEdge;
	protected Vector2 bottomRightEdge;
	protected List<GameObject> children = new List<GameObject>();
	protected List<GameObject> subjects = new List<GameObject>();
	protected EZInputDelegate inputDelegate;
	protected EZValueChangedDelegate changeDelegate;
	private EZDragDropHelper dragDropHelper;

	public UIScrollList List { get; set; }

	public int Index { get; set; }

	public Vector2 TopLeftEdge
	{
		get { return topLeftEdge; }
	}

	public Vector2 BottomRightEdge
	{
		get { return bottomRightEdge; }
	}

	/// <summary>
	/// An item added without a scan of its own is scanned once it starts.
	/// </summary>
	protected virtual void Start()
	{
		ScanChildren();
	}

	/// <summary>
	/// Takes every UI object below this one as a child, and measures the item again.
	/// </summary>
	public void ScanChildren()
	{
		foreach (MonoBehaviour behaviour in GetComponentsInChildren<MonoBehaviour>(true))
		{
			IUIObject obj = behaviour as IUIObject;
			if (obj == null || behaviour.gameObject == gameObject)
			{
				continue;
			}
			if (obj.RequestContainership(this) && !children.Contains(behaviour.gameObject))
			{
				AddChild(behaviour.gameObject);
			}
		}
		FindOuterEdges();
		if (List != null)
		{
			List.RepositionItems();
		}
	}

	/// <summary>
	/// The rectangle, in this item's local space, that holds all its sprites and texts.
	/// </summary>
	public void FindOuterEdges()
	{
		bool any = false;
		Vector2 min = Vector2.zero;
		Vector2 max = Vector2.zero;
		foreach (SpriteRoot sprite in GetComponentsInChildren<SpriteRoot>())
		{
			Include(sprite.transform, sprite.TopLeft, ref min, ref max, ref any);
			Include(sprite.transform, sprite.BottomRight, ref min, ref max, ref any);
		}
		foreach (SpriteText label in GetComponentsInChildren<SpriteText>())
		{
			float lines = label.GetDisplayLineCount();
			float textHeight = label.BaseHeight * (lines + (lines - 1) * (label.lineSpacing - 1f));
			Include(label.transform, Vector3.zero, ref min, ref max, ref any);
			Include(label.transform, new Vector3(label.TotalWidth, -textHeight, 0), ref min, ref max, ref any);
		}
		topLeftEdge = new Vector2(min.x, max.y);
		bottomRightEdge = new Vector2(max.x, min.y);
	}

	private void Include(Transform t, Vector3 localPoint, ref Vector2 min, ref Vector2 max, ref bool any)
	{
		Vector3 p = transform.InverseTransformPoint(t.TransformPoint(localPoint));
		if (!any)
		{
			min = new Vector2(p.x, p.y);
			max = min;
			any = true;
			return;
		}
		min = new Vector2(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y));
		max = new Vector2(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y));
	}

	public void AddChild(GameObject go)
	{
		children.Add(go);
	}

	public void RemoveChild(GameObject go)
	{
		children.Remove(go);
	}

	public void AddSubject(GameObject go)
	{
		subjects.Add(go);
	}

	public void RemoveSubject(GameObject go)
	{
		subjects.Remove(go);
	}

	public bool controlIsEnabled { get; set; } = true;

	public bool DetargetOnDisable { get; set; }

	public IUIContainer Container { get; set; }

	public IUIObject GetControl(ref POINTER_INFO ptr)
	{
		return this;
	}

	public bool RequestContainership(IUIContainer cont)
	{
		Container = cont;
		return true;
	}

	public bool GotFocus()
	{
		return false;
	}

	/// <summary>
	/// Input from a child goes to the item's delegates and on to the list, which scrolls on drags.
	/// </summary>
	public void OnInput(POINTER_INFO ptr)
	{
		if (inputDelegate != null)
		{
			inputDelegate(ref ptr);
		}
		if (List != null)
		{
			List.OnInput(ptr);
		}
	}

	public void SetInputDelegate(EZInputDelegate del)
	{
		inputDelegate = del;
	}

	public void AddInputDelegate(EZInputDelegate del)
	{
		inputDelegate += del;
	}

	public void RemoveInputDelegate(EZInputDelegate del)
	{
		inputDelegate -= del;
	}

	public void SetValueChangedDelegate(EZValueChangedDelegate del)
	{
		changeDelegate = del;
	}

	public void AddValueChangedDelegate(EZValueChangedDelegate del)
	{
		changeDelegate += del;
	}

	public void RemoveValueChangedDelegate(EZValueChangedDelegate del)
	{
		changeDelegate -= del;
	}

	private EZDragDropHelper DragDrop
	{
		get
		{
			if (dragDropHelper == null)
			{
				dragDropHelper = new EZDragDropHelper(this);
			}
			return dragDropHelper;
		}
	}

	public object Data
	{
		get { return DragDrop.Data; }
		set { DragDrop.Data = value; }
	}

	public LayerMask DropMask
	{
		get { return DragDrop.DropMask; }
		set { DragDrop.DropMask = value; }
	}

	public bool IsDraggable
	{
		get { return DragDrop.IsDraggable; }
		set { DragDrop.IsDraggable = value; }
	}

	public float DragOffset
	{
		get { return DragDrop.DragOffset; }
		set { DragDrop.DragOffset = value; }
	}

	public EZAnimation.EASING_TYPE CancelDragEasing
	{
		get { return DragDrop.CancelDragEasing; }
		set { DragDrop.CancelDragEasing = value; }
	}

	public float CancelDragDuration
	{
		get { return DragDrop.CancelDragDuration; }
		set { DragDrop.CancelDragDuration = value; }
	}

	public bool IsDragging
	{
		get { return DragDrop.IsDragging; }
		set { DragDrop.IsDragging = value; }
	}

	public GameObject DropTarget
	{
		get { return DragDrop.DropTarget; }
		set { DragDrop.DropTarget = value; }
	}

	public bool DropHandled
	{
		get { return DragDrop.DropHandled; }
		set { DragDrop.DropHandled = value; }
	}

	public void DragUpdatePosition(POINTER_INFO ptr)
	{
		DragDrop.DragUpdatePosition(ptr);
	}

	public void CancelDrag()
	{
		DragDrop.CancelDrag();
	}

	public void OnEZDragDrop_Internal(EZDragDropParams parms)
	{
		DragDrop.OnEZDragDrop_Internal(parms);
	}

	public void AddDragDropDelegate(EZDragDropDelegate del)
	{
		DragDrop.AddDragDropDelegate(del);
	}

	public void RemoveDragDropDelegate(EZDragDropDelegate del)
	{
		DragDrop.RemoveDragDropDelegate(del);
	}

	public void SetDragDropDelegate(EZDragDropDelegate del)
	{
		DragDrop.SetDragDropDelegate(del);
	}

	public void SetDragDropInternalDelegate(EZDragDropHelper.DragDrop_InternalDelegate del)
	{
		DragDrop.SetDragDropInternalDelegate(del);
	}

	public void AddDragDropInternalDelegate(EZDragDropHelper.DragDrop_InternalDelegate del)
	{
		DragDrop.AddDragDropInternalDelegate(del);
	}

	public void RemoveDragDropInternalDelegate(EZDragDropHelper.DragDrop_InternalDelegate del)
	{
		DragDrop.RemoveDragDropInternalDelegate(del);
	}

	public EZDragDropHelper.DragDrop_InternalDelegate GetDragDropInternalDelegate()
	{
		return DragDrop.GetDragDropInternalDelegate();
	}
}
