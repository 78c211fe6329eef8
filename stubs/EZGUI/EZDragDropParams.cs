// Stand-in for the EZGUI UI package: what a drag and drop delegate is told.
public struct EZDragDropParams
{
	public EZDragDropEvent evt;
	public POINTER_INFO ptr;

	public EZDragDropParams(EZDragDropEvent e, IUIObject obj, POINTER_INFO p)
	{
		evt = e;
		ptr = p;
	}
}
