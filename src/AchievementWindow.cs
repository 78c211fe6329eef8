using UnityEngine;

/// <summary>
/// The window of completed achievements shown on the map and UI screens; its prefab is
/// UI/AchievementWindow.
/// </summary>
public class AchievementWindow : MonoBehaviour
{
	public static AchievementWindow Create(App app)
	{
		GameObject go = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "AchievementWindow");
		return UnityUtils.GetComponent<AchievementWindow>(go);
	}

	public void Destroy()
	{
		UnityEngine.Object.Destroy(gameObject);
	}
}
