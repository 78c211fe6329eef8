using UnityEngine;

/// <summary>
/// A UI object that holds child objects and subjects
/// </summary>
public interface IUIContainer : IEZDragDrop, IUIObject
{
	/// <summary>
	/// Children and subjects are tracked separately, and each add has a matching remove.
	/// </summary>
	void AddChild(GameObject go);
	void RemoveChild(GameObject go);
	void AddSubject(GameObject go);
	void RemoveSubject(GameObject go);
}
