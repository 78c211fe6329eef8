using UnityEngine;

/// <summary>
/// The frame counter on the game object at start; the App removes it once it has started. With no
/// screen to draw on (the engine calls no OnGUI), it has nothing to do.
/// </summary>
public class FpsCounter : MonoBehaviour
{
}
