using UnityEngine;

/// <summary>
/// Script of an object that GameObjectCache hands out and takes back. OnActivate runs each time
/// the object comes into use (first made, or taken from the cache) and OnDeactivate each time it
/// goes out of use (put back), so state is reset there rather than in Awake or Start.
/// _isLogicEnabled is true while the object is in use.
/// </summary>
public class CachedMonoBehaviour : MonoBehaviour
{
	protected bool _isLogicEnabled;

	protected virtual void OnActivate()
	{
	}

	protected virtual void OnDeactivate()
	{
	}

	protected void OnEnable()
	{
		_isLogicEnabled = true;
		OnActivate();
	}

	protected void OnDisable()
	{
		_isLogicEnabled = false;
		OnDeactivate();
	}
}
