using UnityEngine;

/// <summary>
/// Debug marker of a pathfinding obstacle: Create puts an object named "ObstacleGizmo" in the
/// scene on the ground (y = 0) at the obstacle's 2D position, scaled to its diameter.
/// </summary>
public class ObstacleGizmo : MonoBehaviour
{
	public static ObstacleGizmo Create(ObstaclePS obstacle)
	{
		GameObject go = new GameObject("ObstacleGizmo");
		go.transform.position = new Vector3(obstacle.position.x, 0f, obstacle.position.y);
		go.transform.localScale = Vector3.one * (obstacle.radius * 2f);
		return go.AddComponent<ObstacleGizmo>();
	}
}
