using UnityEngine;

public class SpriteTextOptimizer : MonoBehaviour
{
	// Use this for initialization
	void Start () 
	{
		ReorderZ ();
	}
	
	/// <summary>
	/// Empty body: Start calls it, but nothing is reordered.
	/// </summary>
	public void ReorderZ()
	{
	}
}
