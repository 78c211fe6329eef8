// Stand-in for the EZGUI UI package: the interface of every UI object that receives pointer input.
using UnityEngine;

public interface IUIObject
{
	bool controlIsEnabled { get; set; }
	IUIObject GetControl(ref POINTER_INFO ptr);
	IUIContainer Container { get; set; }
	bool RequestContainership(IUIContainer cont);
	void OnInput(POINTER_INFO ptr);
	void SetInputDelegate(EZInputDelegate del);
	void AddInputDelegate(EZInputDelegate del);
	void RemoveInputDelegate(EZInputDelegate del);
	GameObject gameObject { get; }
	Transform transform { get; }
	string name { get; }
}
