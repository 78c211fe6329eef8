using UnityEngine;

/// <summary>
/// Gizmo of a level-design marker. GizmoScale is the size of its bounds at a local scale of 1, so
/// the visible radius of a marker is localScale.x * GizmoScale / 2.
/// </summary>
public class EntityGizmo : MonoBehaviour
{
	public float GizmoScale = 1f;
}
