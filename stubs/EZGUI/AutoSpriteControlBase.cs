// Stand-in for the EZGUI UI package: the base of sprite controls (buttons, bars), which take pointer input.
using UnityEngine;

/// <summary>
/// Keeps the control's input and value-changed delegates, its enabled flag, its container and
/// its drag and drop state. UIManager hands it the pointer input through OnInput.
/// </summary>
public class AutoSpriteControlBase : PackableSprite, IUIObject, IEZDragDrop
{
	protected EZInputDelegate inputDelegate;
	protected EZValueChangedDelegate changeDelegate;
	protected bool m_controlIsEnabled = true;
	private EZDragDropHelper dragDropHelper;

	public SpriteText spriteText;

	protected override void Awake()
	{
		base.Awake();
		if (spriteText == null)
		{
			spriteText = GetComponentInChildren<SpriteText>();
		}
	}

	public virtual bool controlIsEnabled
	{
		get { return m_controlIsEnabled; }
		set { m_controlIsEnabled = value; }
	}

	public bool DetargetOnDisable { get; set; }

	public IUIContainer Container { get; set; }

	public virtual IUIObject GetControl(ref POINTER_INFO ptr)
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
	/// Passes the input to the container (a list item forwards drags to its list), then to the
	/// input delegates. A disabled control takes no input.
	/// </summary>
	public virtual void OnInput(POINTER_INFO ptr)
	{
		if (!m_controlIsEnabled)
		{
			return;
		}
		if (Container != null)
		{
			Container.OnInput(ptr);
		}
		if (inputDelegate != null)
		{
			inputDelegate(ref ptr);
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

	/// <summary>
	/// The drag and drop state, made on first use.
	/// </summary>
	protected EZDragDropHelper DragDrop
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

	internal void BeginDrag(POINTER_INFO ptr)
	{
		DragDrop.BeginDrag(ptr);
	}

	public void DragUpdatePosition(POINTER_INFO ptr)
	{
		DragDrop.DragUpdatePosition(ptr);
	}

	internal void Drop(POINTER_INFO ptr)
	{
		DragDrop.Drop(ptr);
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
