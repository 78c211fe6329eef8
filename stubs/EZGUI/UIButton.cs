// Stand-in for the EZGUI UI package: a button that answers a tap with its delegates and script method.
using UnityEngine;

/// <summary>
/// On the pointer event whenToInvoke (a tap by default) the button calls its value-changed
/// delegates and sends methodToInvoke to scriptWithMethodToInvoke; every event goes to the input
/// delegates. It gets a box collider of its size when it wakes, so the pointer's ray can find it.
/// </summary>
public class UIButton : AutoSpriteControlBase
{
	public enum CONTROL_STATE
	{
		NORMAL,
		OVER,
		ACTIVE,
		DISABLED
	}

	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";
	public POINTER_INFO.INPUT_EVENT whenToInvoke = POINTER_INFO.INPUT_EVENT.TAP;
	public string text = "";

	private BoxCollider boxCollider;

	// the collider is there from the start, as in a built prefab, so hiding the button (its renderers and
	// colliders) before its first frame hides it from the pointer too
	protected override void Awake()
	{
		base.Awake();
		if (GetComponent<Collider>() == null)
		{
			boxCollider = gameObject.AddComponent<BoxCollider>();
		}
		UpdateCollider();
	}

	protected virtual void Start()
	{
		UpdateCollider();
	}

	protected override void Update()
	{
		base.Update();
		UpdateCollider();
	}

	/// <summary>
	/// Keeps the collider the button added over the sprite's rectangle as its size changes.
	/// </summary>
	private void UpdateCollider()
	{
		if (boxCollider == null)
		{
			return;
		}
		Vector3 tl = TopLeft;
		Vector3 br = BottomRight;
		boxCollider.size = new Vector3(br.x - tl.x, tl.y - br.y, 0.001f);
		boxCollider.center = new Vector3((tl.x + br.x) / 2, (tl.y + br.y) / 2, 0);
	}

	public string Text
	{
		get { return spriteText != null ? spriteText.Text : text; }
		set
		{
			text = value;
			if (spriteText != null)
			{
				spriteText.Text = value;
			}
		}
	}

	public override bool controlIsEnabled
	{
		get { return m_controlIsEnabled; }
		set
		{
			m_controlIsEnabled = value;
		}
	}

	/// <summary>
	/// DISABLED turns input off; any other state turns it back on.
	/// </summary>
	public void SetControlState(CONTROL_STATE s, bool suppressTransition)
	{
		m_controlIsEnabled = s != CONTROL_STATE.DISABLED;
	}

	public override void OnInput(POINTER_INFO ptr)
	{
		if (!m_controlIsEnabled)
		{
			return;
		}
		switch (ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.PRESS:
		case POINTER_INFO.INPUT_EVENT.DRAG:
			break;
		case POINTER_INFO.INPUT_EVENT.TAP:
		case POINTER_INFO.INPUT_EVENT.RELEASE:
		case POINTER_INFO.INPUT_EVENT.RELEASE_OFF:
			break;
		}
		if (ptr.evt == whenToInvoke)
		{
			if (scriptWithMethodToInvoke != null && !string.IsNullOrEmpty(methodToInvoke))
			{
				scriptWithMethodToInvoke.SendMessage(methodToInvoke, SendMessageOptions.DontRequireReceiver);
			}
			if (changeDelegate != null)
			{
				changeDelegate(this);
			}
		}
		base.OnInput(ptr);
	}
}
