using UnityEngine;

/// <summary>
/// The group selector of the store front: it shows the shop config's groups and has the item
/// container show the selected one.
/// </summary>
public abstract class StoreFrontGroupContainer : MonoBehaviour
{
	public abstract void Init(ShopConfig shopConfig, StoreFrontItemContainer itemContainer);

	public abstract void Clear();

	public abstract void SelectGroup(ShopConfigGroup shopConfigGroup);

	public abstract ShopConfigGroup GetSelectedGroup();
}
