// Stand-in for the EZGUI UI package: a list of items laid out in a row or column and scrolled inside a viewable area.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The items hang under a "Mover" child, one after another along the list's orientation with
/// itemSpacing between them (and at the ends if spacingAtEnds) plus extraEndSpacing at both ends.
/// The viewable area is centred on the list; the scroll position runs from 0 (start shown) to 1
/// (end shown) and moves the mover. A pointer dragged over an item scrolls the list when
/// touchScroll is on.
/// </summary>
public class UIScrollList : ControlBase
{
	public enum ORIENTATION
	{
		HORIZONTAL,
		VERTICAL
	}

	public ORIENTATION orientation = ORIENTATION.HORIZONTAL;
	public Vector2 viewableArea;
	public float itemSpacing;
	public bool spacingAtEnds = true;
	public float extraEndSpacing;
	public bool touchScroll = true;

	protected List<IUIListObject> items = new List<IUIListObject>();
	protected GameObject mover;
	protected float scrollPos;
	protected float contentExtents;
	protected EZValueChangedDelegate changeDelegate;

	private bool autoScrolling;
	private float autoScrollStart;
	private float autoScrollTarget;
	private float autoScrollDuration;
	private float autoScrollBegan;

	protected virtual void Awake()
	{
		MakeMover();
	}

	private void MakeMover()
	{
		if (mover != null)
		{
			return;
		}
		mover = new GameObject("Mover");
		mover.layer = gameObject.layer;
		mover.transform.parent = transform;
		mover.transform.localPosition = Vector3.zero;
		mover.transform.localRotation = Quaternion.identity;
		mover.transform.localScale = Vector3.one;
	}

	public int Count
	{
		get { return items.Count; }
	}

	public IUIListObject GetItem(int index)
	{
		if (index < 0 || index >= items.Count)
		{
			return null;
		}
		return items[index];
	}

	/// <summary>
	/// Adds the list item on the object; an object without one is wrapped in a UIListItemContainer
	/// of its own.
	/// </summary>
	public void AddItem(GameObject itemGO)
	{
		InsertItem(ListObjectOf(itemGO), items.Count);
	}

	public void AddItem(IUIListObject item)
	{
		InsertItem(item, items.Count);
	}

	public void InsertItem(IUIListObject item, int position)
	{
		MakeMover();
		position = Mathf.Clamp(position, 0, items.Count);
		item.transform.parent = mover.transform;
		item.List = this;
		items.Insert(position, item);
		item.FindOuterEdges();
		RepositionItems();
	}

	private IUIListObject ListObjectOf(GameObject itemGO)
	{
		foreach (MonoBehaviour behaviour in itemGO.GetComponents<MonoBehaviour>())
		{
			if (behaviour is IUIListObject)
			{
				return (IUIListObject)behaviour;
			}
		}
		UIListItemContainer container = itemGO.AddComponent<UIListItemContainer>();
		container.ScanChildren();
		return container;
	}

	/// <summary>
	/// Takes the item out of the list, destroying its object when asked to.
	/// </summary>
	public void RemoveItem(int index, bool destroy)
	{
		if (index < 0 || index >= items.Count)
		{
			return;
		}
		IUIListObject item = items[index];
		items.RemoveAt(index);
		item.List = null;
		if (destroy)
		{
			Destroy(item.gameObject);
		}
		else
		{
			item.transform.parent = null;
		}
		RepositionItems();
	}

	public void ClearList(bool destroy)
	{
		while (items.Count > 0)
		{
			RemoveItem(items.Count - 1, destroy);
		}
		scrollPos = 0;
		RepositionItems();
	}

	/// <summary>
	/// Lays the items out one after another and recomputes how far the list can scroll.
	/// </summary>
	public void RepositionItems()
	{
		MakeMover();
		float lead = (spacingAtEnds ? itemSpacing : 0) + extraEndSpacing;
		float pos = lead;
		for (int i = 0; i < items.Count; i++)
		{
			IUIListObject item = items[i];
			item.Index = i;
			Vector3 local = item.transform.localPosition;
			if (orientation == ORIENTATION.HORIZONTAL)
			{
				local.x = -viewableArea.x / 2 + pos - item.TopLeftEdge.x;
				local.y = 0;
				pos += item.BottomRightEdge.x - item.TopLeftEdge.x;
			}
			else
			{
				local.y = viewableArea.y / 2 - pos - item.TopLeftEdge.y;
				local.x = 0;
				pos += item.TopLeftEdge.y - item.BottomRightEdge.y;
			}
			item.transform.localPosition = local;
			if (i < items.Count - 1)
			{
				pos += itemSpacing;
			}
		}
		contentExtents = pos + lead;
		ScrollListTo(scrollPos);
	}

	/// <summary>
	/// Length that the content exceeds the viewable area by, the distance a full scroll moves.
	/// </summary>
	protected float AmountOfPlay
	{
		get
		{
			float view = orientation == ORIENTATION.HORIZONTAL ? viewableArea.x : viewableArea.y;
			return Mathf.Max(0, contentExtents - view);
		}
	}

	public void UpdateCamera()
	{
		RepositionItems();
	}

	public void SetupCameraAndSizes()
	{
		RepositionItems();
	}

	public float ScrollPosition
	{
		get { return scrollPos; }
	}

	/// <summary>
	/// Scrolls to a position from 0 (start) to 1 (end).
	/// </summary>
	public void ScrollListTo(float pos)
	{
		MakeMover();
		scrollPos = Mathf.Clamp01(pos);
		if (orientation == ORIENTATION.HORIZONTAL)
		{
			mover.transform.localPosition = new Vector3(-scrollPos * AmountOfPlay, 0, 0);
		}
		else
		{
			mover.transform.localPosition = new Vector3(0, scrollPos * AmountOfPlay, 0);
		}
	}

	/// <summary>
	/// Scrolls over scrollTime seconds (real time) until the item starts the viewable area, or as
	/// near as the list can go.
	/// </summary>
	public void ScrollToItem(int index, float scrollTime)
	{
		if (index < 0 || index >= items.Count)
		{
			return;
		}
		float pos = 0;
		for (int i = 0; i < index; i++)
		{
			IUIListObject item = items[i];
			pos += orientation == ORIENTATION.HORIZONTAL ? item.BottomRightEdge.x - item.TopLeftEdge.x : item.TopLeftEdge.y - item.BottomRightEdge.y;
			pos += itemSpacing;
		}
		float target = AmountOfPlay > 0 ? Mathf.Clamp01(pos / AmountOfPlay) : 0;
		if (scrollTime <= 0)
		{
			autoScrolling = false;
			ScrollListTo(target);
			return;
		}
		autoScrolling = true;
		autoScrollStart = scrollPos;
		autoScrollTarget = target;
		autoScrollDuration = scrollTime;
		autoScrollBegan = Time.realtimeSinceStartup;
	}

	protected virtual void Update()
	{
		if (!autoScrolling)
		{
			return;
		}
		float t = Mathf.Clamp01((Time.realtimeSinceStartup - autoScrollBegan) / autoScrollDuration);
		ScrollListTo(Mathf.Lerp(autoScrollStart, autoScrollTarget, t));
		if (t >= 1)
		{
			autoScrolling = false;
		}
	}

	/// <summary>
	/// Whether a world point lies inside the viewable area; parts of items outside it take no taps.
	/// </summary>
	internal bool IsInView(Vector3 worldPoint)
	{
		Vector3 p = transform.InverseTransformPoint(worldPoint);
		return Mathf.Abs(p.x) <= viewableArea.x / 2 && Mathf.Abs(p.y) <= viewableArea.y / 2;
	}

	/// <summary>
	/// A drag moves the content with the pointer (when touchScroll is on).
	/// </summary>
	public override void OnInput(POINTER_INFO ptr)
	{
		if (!m_controlIsEnabled)
		{
			return;
		}
		if (inputDelegate != null)
		{
			inputDelegate(ref ptr);
		}
		if (ptr.evt != POINTER_INFO.INPUT_EVENT.DRAG || !touchScroll || ptr.camera == null || AmountOfPlay <= 0)
		{
			return;
		}
		autoScrolling = false;
		Plane plane = new Plane(-ptr.camera.transform.forward, transform.position);
		Ray before = ptr.camera.ScreenPointToRay(ptr.devicePos - ptr.inputDelta);
		float d0;
		float d1;
		if (!plane.Raycast(before, out d0) || !plane.Raycast(ptr.ray, out d1))
		{
			return;
		}
		Vector3 delta = transform.InverseTransformDirection(ptr.ray.GetPoint(d1) - before.GetPoint(d0));
		if (orientation == ORIENTATION.HORIZONTAL)
		{
			ScrollListTo(scrollPos - delta.x / AmountOfPlay);
		}
		else
		{
			ScrollListTo(scrollPos + delta.y / AmountOfPlay);
		}
		if (changeDelegate != null)
		{
			changeDelegate(this);
		}
	}
}
