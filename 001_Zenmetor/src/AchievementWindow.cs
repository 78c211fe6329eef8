using UnityEngine;

/// <summary>
/// The window of completed achievements shown on the map and UI screens; its prefab is
/// UI/AchievementWindow.
/// </summary>
public class AchievementWindow : MonoBehaviour
{
	private App _app;

	public static AchievementWindow Create(App app)
	{
		GameObject go = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "AchievementWindow");
		AchievementWindow window = UnityUtils.GetComponent<AchievementWindow>(go);
		window._app = app;
		return window;
	}

	public void Destroy()
	{
		_app = null;
		UnityEngine.Object.Destroy(gameObject);
	}
}
