// Stand-in for the EZGUI UI package: an item that a UIScrollList holds.
using UnityEngine;

public interface IUIListObject : IUIObject
{
	/// <summary>
	/// Edges of the item's content in its own local space: (left, top) and (right, bottom).
	/// </summary>
	Vector2 TopLeftEdge { get; }
	Vector2 BottomRightEdge { get; }
	void FindOuterEdges();
	UIScrollList List { get; set; }
	int Index { get; set; }
}
