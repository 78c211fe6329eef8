using UnityEngine;

/// <summary>
/// A scroll list whose rows are made from one prefab and filled by the owner: Init(count) makes
/// count rows and asks EventFillData to fill each with the data at its index; FreeItems hands
/// every row to EventFreeData before the rows are destroyed.
/// </summary>
public class PageScrollList : UIScrollList
{
	public delegate void ItemDataDelegate(IUIObject container, int index);

	/// <summary>
	/// A row: its root holds the UIListItemContainer and the owner's row component.
	/// </summary>
	public GameObject itemPrefab;

	public ItemDataDelegate EventFillData;

	public ItemDataDelegate EventFreeData;

	public void Init(int count)
	{
		for (int i = 0; i < count; i++)
		{
			GameObject row = Object.Instantiate(itemPrefab) as GameObject;
			AddItem(row);
			if (EventFillData != null)
			{
				EventFillData(GetItem(i), i);
			}
		}
	}

	public void FreeItems()
	{
		if (EventFreeData != null)
		{
			for (int i = 0; i < Count; i++)
			{
				EventFreeData(GetItem(i), i);
			}
		}
		ClearList(true);
	}

	public void ScrollToItemIndexInstantly(int index)
	{
		ScrollToItem(index, 0f);
	}
}
