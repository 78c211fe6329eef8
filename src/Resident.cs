using UnityEngine;

/// <summary>
/// Marks an object that lives through scene loads. A restart of the game destroys every resident
/// before the Boot scene is loaded again.
/// </summary>
public class Resident : MonoBehaviour
{
	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}
}
