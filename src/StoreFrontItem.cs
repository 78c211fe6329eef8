using UnityEngine;

/// <summary>
/// A shop entry's view in the store front; the container calls Init with the entry to show.
/// </summary>
public abstract class StoreFrontItem : MonoBehaviour
{
	public abstract void Init(ShopConfigItem item);
}
