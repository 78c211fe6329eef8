// Stand-in for the EZGUI UI package: the drag and drop side of a UI object.

public interface IEZDragDrop
{
	bool IsDraggable { get; set; }
	bool IsDragging { get; set; }
	void DragUpdatePosition(POINTER_INFO ptr);
	void CancelDrag();
	void RemoveDragDropDelegate(EZDragDropDelegate del);
	void SetDragDropDelegate(EZDragDropDelegate del);
}
