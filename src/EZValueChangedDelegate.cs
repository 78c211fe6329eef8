/// <summary>
/// Delegate is used to encapsulate any method with IUIObject signature, used to notify when a control changes value.
/// </summary>
public delegate void EZValueChangedDelegate(IUIObject obj);
