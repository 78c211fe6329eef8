/*
 * Stacks up to two grid cells vertically in one column. The hidden background sprite's width and
 * height serve as the running layout size, and AddItem parents each cell above the previous one
 * and reports when the column is full.
 */
using UnityEngine;

[RequireComponent(typeof(SimpleSprite))]
public class HeroesGridColumn : MonoBehaviour
{
    private static int columnsSize = 2;
    private static float spacing = 50f;

    private int itemsNum;
    private float currentWidth;
    SimpleSprite _backgroundSprite;

    void Awake()
    {
        MeshRenderer renderer = GetComponent<MeshRenderer>();
        renderer.enabled = false;

        _backgroundSprite = GetComponent<SimpleSprite>();
    }

    public bool AddItem(HeroesGridCell gridElement)
    {
        // A full column rejects the cell without placing it and still returns true.
        if (itemsNum >= columnsSize) return true;
        itemsNum++;

        if (gridElement.GetSize().x > currentWidth)
        {
            currentWidth = gridElement.GetSize().x;
            _backgroundSprite.width = currentWidth;
        }
        gridElement.transform.parent = transform;
        Vector3 pos = new Vector3(0,
                                  _backgroundSprite.height + gridElement.GetSize().y/2 + spacing);
        gridElement.transform.localPosition = pos;
        // Example: with height 0 and a cell 100 high, the cell sits at y 100 and height grows to
        // 150, so a second cell of the same size lands at y 250.
        _backgroundSprite.height = _backgroundSprite.height + gridElement.GetSize().y + spacing;
        transform.localPosition = new Vector3(0, -gridElement.GetSize().y/2 * columnsSize - spacing*columnsSize, 0);
        return itemsNum >= columnsSize;
    }
}
