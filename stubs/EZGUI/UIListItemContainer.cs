// Stand-in for the EZGUI UI package: a list item that holds other controls and sprites as its children.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ScanChildren makes the item the container of the controls below it (so their drags reach the
/// list) and measures the item from its sprites and texts.
/// </summary>
public class UIListItemContainer : ControlBase, IUIListObject, IUIContainer
{
	protected Vector2 topLeftEdge;
	protected Vector2 bottomRightEdge;
	protected List<GameObject> children = new List<GameObject>();
	protected List<GameObject> subjects = new List<GameObject>();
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

	/// <summary>
	/// Input from a child goes to the item's delegates and on to the list, which scrolls on drags.
	/// </summary>
	public override void OnInput(POINTER_INFO ptr)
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

	public bool IsDraggable
	{
		get { return DragDrop.IsDraggable; }
		set { DragDrop.IsDraggable = value; }
	}

	public bool IsDragging
	{
		get { return DragDrop.IsDragging; }
		set { DragDrop.IsDragging = value; }
	}

	public void DragUpdatePosition(POINTER_INFO ptr)
	{
		DragDrop.DragUpdatePosition(ptr);
	}

	public void CancelDrag()
	{
		DragDrop.CancelDrag();
	}

	public void RemoveDragDropDelegate(EZDragDropDelegate del)
	{
		DragDrop.RemoveDragDropDelegate(del);
	}

	public void SetDragDropDelegate(EZDragDropDelegate del)
	{
		DragDrop.SetDragDropDelegate(del);
	}
}
