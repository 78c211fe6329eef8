/*
 * Adds reward objects to a UIScrollList, each wrapped in a list item container, and centers the
 * list when its content is narrower than the viewable area. Two static helpers measure widths: one
 * for the whole list including spacing and end padding, one up to and including a given item.
 */
using UnityEngine;

public class RewardItemsScrollList : MonoBehaviour
{
    public UIScrollList scrollList;

    public void AddItem(GameObject item)
    {
        // Named after the count before adding, so the third item's container is
        // "itemRewardContainer2".
        GameObject container = new GameObject("itemRewardContainer" + scrollList.Count);
        UIListItemContainer containerItem = container.AddComponent<UIListItemContainer>();
        item.transform.parent = container.transform;
        item.transform.localPosition = Vector3.zero;
        scrollList.AddItem(containerItem);
    }

    /// <summary>
    /// Example: 3 items of width 100, itemSpacing 10, spacingAtEnds true, extraEndSpacing 5 gives
    /// 300 + 20 + 20 + 10 = 350.
    /// </summary>
    public static float TotalScrollListWidth(UIScrollList list)
    {
        float width = 0;

        for (int i = 0; i < list.Count; i++)
        {
            IUIListObject obj = list.GetItem(i);
            width += (obj.BottomRightEdge.x - obj.TopLeftEdge.x);
        }

        if (list.Count > 1)
            width += list.itemSpacing * (list.Count - 1);

        if (list.spacingAtEnds)
            width += list.itemSpacing * 2;

        width += list.extraEndSpacing * 2;

        return width;
    }

    /// <summary>
    /// Example: index 1 of 3, width 100, spacing 10, spacingAtEnds false, extra 5 gives 200 + 10 +
    /// 5 + 10 = 225. Index 0 returns 0.
    /// </summary>
    public static float ScrollListWidthAfterItem(UIScrollList list, int index)
    {
        if (index == 0)
        {
            return 0.0f;
        }

        float width = 0;

        for (int i = 0; i <= index; i++)
        {
            IUIListObject obj = list.GetItem(i);
            width += (obj.BottomRightEdge.x - obj.TopLeftEdge.x);
        }

        if (index > 0)
            width += list.itemSpacing * index;

        if (list.spacingAtEnds)
            width += list.itemSpacing;

        // The last item adds a full spacing; any other item adds half a spacing, reaching the
        // midpoint of the gap after it.
        if (index == list.Count - 1)
           width += list.itemSpacing;
		else
			width += list.itemSpacing * 0.5f;

        width += list.extraEndSpacing * 2;

        return width;
    }

    public void LineUpItems()
    {
        float listWidth = TotalScrollListWidth(scrollList);

        // When the items fit, the list is shifted right by half the free space: a 500 area with a
        // 350 list moves 75. Otherwise it is scrolled to the start.
        if (scrollList.viewableArea.x > listWidth)
        {
            float offset = scrollList.viewableArea.x - listWidth;

            Vector3 newPos = scrollList.transform.localPosition; 

			newPos.x += offset/2;

            scrollList.transform.localPosition = newPos;
        }
        else
        {
            scrollList.ScrollListTo(0);
        }
    }
}
