using UnityEngine;

/// <summary>
/// A button standing for one shop group. A tap on the UIButton of the same object calls the
/// delegate set with SetOnClickDelegate, handing it this button.
/// </summary>
[RequireComponent(typeof(UIButton))]
public class StoreFrontGroupButton : MonoBehaviour
{
	public delegate void OnClickDelegate(StoreFrontGroupButton groupButton);

	private ShopConfigGroup _shopConfigGroup;

	private OnClickDelegate _onClick;

	protected UIButton _uiButton;

	public ShopConfigGroup shopConfigGroup
	{
		get
		{
			return _shopConfigGroup;
		}
	}

	protected virtual void Awake()
	{
		_uiButton = GetComponent<UIButton>();
		_uiButton.AddInputDelegate(ButtonTaped);
	}

	public virtual void Init(ShopConfigGroup shopConfigGroup, StoreFrontGroupContainer container)
	{
		_shopConfigGroup = shopConfigGroup;
	}

	/// <summary>
	/// Replaces the delegate set before, so a reused button calls only the latest one.
	/// </summary>
	public void SetOnClickDelegate(OnClickDelegate onClick)
	{
		_onClick = onClick;
	}

	private void ButtonTaped(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP && _onClick != null)
		{
			_onClick(this);
		}
	}

	protected virtual void OnDestroy()
	{
		if (_uiButton != null)
		{
			_uiButton.RemoveInputDelegate(ButtonTaped);
		}
		_onClick = null;
	}
}
