using UnityEngine;

/// <summary>
/// The on-screen log on the game object at start; the App removes it once it has started. With no
/// screen to draw on (the engine calls no OnGUI), it has nothing to do: the log goes to the console.
/// </summary>
public class OnScreenLog : MonoBehaviour
{
}
