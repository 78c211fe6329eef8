// Stand-in for the EZGUI UI package: the base of sprite controls (buttons, bars), which take pointer input.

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

	public void RemoveDragDropDelegate(EZDragDropDelegate del)
	{
		DragDrop.RemoveDragDropDelegate(del);
	}

	public void SetDragDropDelegate(EZDragDropDelegate del)
	{
		DragDrop.SetDragDropDelegate(del);
	}
}
