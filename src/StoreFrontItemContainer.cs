using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the entries of one shop group: one instance of itemPrefab a reference, inited with the
/// reference's entry and stacked downward, plate under plate.
/// </summary>
public class StoreFrontItemContainer : MonoBehaviour
{
	public GameObject itemPrefab;

	public float spacing = 0f;

	private List<StoreFrontItem> _items = new List<StoreFrontItem>();

	public void ShowGroup(ShopConfigGroup shopConfigGroup)
	{
		Clear();
		float y = 0f;
		foreach (ShopConfigGroup.Reference reference in shopConfigGroup.itemRefs)
		{
			GameObject itemObject = Object.Instantiate(itemPrefab) as GameObject;
			itemObject.transform.parent = transform;
			itemObject.transform.localPosition = new Vector3(0f, y, 0f);
			StoreFrontItem item = itemObject.GetComponent<StoreFrontItem>();
			item.Init(reference.item);
			_items.Add(item);
			StoreFrontItemPlate plate = item as StoreFrontItemPlate;
			if (plate != null)
			{
				y -= plate.GetSize().y;
			}
			y -= spacing;
		}
	}

	/// <summary>
	/// Destroy is deferred to the end of the frame, so the old plates are detached first.
	/// </summary>
	public void Clear()
	{
		foreach (StoreFrontItem item in _items)
		{
			item.transform.parent = null;
			Object.Destroy(item.gameObject);
		}
		_items.Clear();
	}
}
