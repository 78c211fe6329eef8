// Stand-in for the EZGUI UI package: the base of the controls that are not sprites (lists and list items), which take pointer input.
using UnityEngine;

/// <summary>
/// Keeps the control's input delegates, its enabled flag and its container. UIManager hands it
/// the pointer input through OnInput, which each control does its own way.
/// </summary>
public abstract class ControlBase : MonoBehaviour, IUIObject
{
	protected EZInputDelegate inputDelegate;
	protected bool m_controlIsEnabled = true;

	public bool controlIsEnabled
	{
		get { return m_controlIsEnabled; }
		set { m_controlIsEnabled = value; }
	}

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

	public abstract void OnInput(POINTER_INFO ptr);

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
}
