// Stand-in for the EZGUI UI package: the interface of every UI object that receives pointer input.
using UnityEngine;

public interface IUIObject
{
	bool controlIsEnabled { get; set; }
	bool DetargetOnDisable { get; set; }
	IUIObject GetControl(ref POINTER_INFO ptr);
	IUIContainer Container { get; set; }
	bool RequestContainership(IUIContainer cont);
	bool GotFocus();
	void OnInput(POINTER_INFO ptr);
	void SetInputDelegate(EZInputDelegate del);
	void AddInputDelegate(EZInputDelegate del);
	void RemoveInputDelegate(EZInputDelegate del);
	void SetValueChangedDelegate(EZValueChangedDelegate del);
	void AddValueChangedDelegate(EZValueChangedDelegate del);
	void RemoveValueChangedDelegate(EZValueChangedDelegate del);
	GameObject gameObject { get; }
	Transform transform { get; }
	string name { get; }
}
