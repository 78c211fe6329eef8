/// <summary>
/// Drag and drop event delegate.
/// </summary>
/// <param name="parms">
/// Drag and drop event param
/// </param>
public delegate void EZDragDropDelegate(EZDragDropParams parms);
