/*
 * Lays out a list of SpriteRoot objects in a row or column centred on this object, with spacing
 * between neighbours. AddSprite and AddObject reparent a sprite under this transform, append it
 * and lay everything out again. Reset destroys every listed sprite's GameObject and empties the
 * list. Reposition, GetLength and GetMaxSize all measure a sprite by its size times its local
 * scale.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UISpritesAlligner : MonoBehaviour
{
    public float spacing;
    public enum Orientation
    {
        VERTICAL,
        HORIZONTAL
    }

    public Orientation orientation = Orientation.HORIZONTAL;

    public List<SpriteRoot> sprites = new List<SpriteRoot>();

    void Start()
    {
        Reposition();
    }

    public void Reset()
    {
        // Object.Destroy takes effect at the end of the frame, so the objects exist briefly after
        // this, but the list is cleared at once.
        foreach (SpriteRoot sprite in sprites)
        {
            UnityEngine.Object.Destroy(sprite.gameObject);
        }
        sprites.Clear();
    }

    // add any game object with 'SpriteRoot' componet to aliment
    public void AddObject(GameObject gameObject)
    {
        if (gameObject == null)
        {
            return;
        }
        SpriteRoot sprite = gameObject.GetComponent<SpriteRoot>();
        if (sprite != null)
        {
            AddSprite(sprite);
        }
    }

    public void AddSprite(SpriteRoot newSprite)
    {
        if (newSprite == null)
        {
            return;
        }

        newSprite.transform.parent = transform;
        // Zeroing the local position means the cross-axis coordinate that Reposition keeps starts
        // at the parent's origin.
        newSprite.transform.localPosition = Vector3.zero;
        sprites.Add(newSprite);
        Reposition();
    }

    public void Reposition()
    {
        // The total length is the scaled sizes plus one spacing per gap. With an empty list it
        // starts at minus spacing, but no sprite is moved.
        float totalSpritesSize = spacing * (sprites.Count - 1);

        // caculate total buttons size
        if (orientation == Orientation.HORIZONTAL)
        {
            foreach (SpriteRoot sprite in sprites)
            {
                totalSpritesSize += sprite.width * sprite.transform.localScale.x;
            }
        }
        else
        {
            foreach (SpriteRoot sprite in sprites)
            {
                totalSpritesSize += sprite.height * sprite.transform.localScale.y;
            }
        }

        // start position
        float curIndent = -totalSpritesSize / 2;

        if (orientation == Orientation.HORIZONTAL)
        {
            foreach (SpriteRoot sprite in sprites)
            {
                float oldY = sprite.transform.localPosition.y;
                // Each centre is the running edge plus half the sprite's own size. Widths 40 and
                // 60 at scale 1 with spacing 10 give a total of 110 and a start of -55. The first
                // centre is -35 and the edge moves to -5, so the second centre is 25 and the row
                // spans -55 to 55.
                float newX = curIndent + sprite.width * sprite.transform.localScale.x / 2;
                // Only the layout axis changes: the other axis keeps its value and z is reset to
                // 0.
                sprite.transform.localPosition = new Vector3(newX, oldY, 0);
                curIndent += sprite.width * sprite.transform.localScale.x;
                curIndent += spacing;
            }
        }
        else
        {
            foreach (SpriteRoot sprite in sprites)
            {
                float oldX = sprite.transform.localPosition.x;
                float newY = curIndent + sprite.height * sprite.transform.localScale.y / 2;
                sprite.transform.localPosition = new Vector3(oldX, newY, 0);
                curIndent += sprite.height * sprite.transform.localScale.y;
                curIndent += spacing;
            }
        }
    }

    /// <summary>
    /// Returns the largest scaled size across the layout axis (heights for a horizontal row, widths
    /// for a column), or 0 when there are no sprites.
    /// </summary>
    public float GetMaxSize()
    {
        float maxValue = 0;

        // find the largest sprite size across the orientation
        if (orientation == Orientation.HORIZONTAL)
        {
            foreach (SpriteRoot sprite in sprites)
            {
                if (sprite.height * sprite.transform.localScale.y > maxValue)
                {
                    maxValue = sprite.height * sprite.transform.localScale.y;
                }
            }
        }
        else
        {
            foreach (SpriteRoot sprite in sprites)
            {
                if (sprite.width * sprite.transform.localScale.x > maxValue)
                {
                    maxValue = sprite.width * sprite.transform.localScale.x;
                }
            }
        }
        return maxValue;
    }

    /// <summary>
    /// Uses the same sum Reposition uses for centring, so it matches the span the sprites occupy.
    /// It is minus spacing when the list is empty.
    /// </summary>
    public float GetLength()
    {
        float totalSpritesSize = spacing * (sprites.Count - 1);

        // caculate total buttons size
        if (orientation == Orientation.HORIZONTAL)
        {
            foreach (SpriteRoot sprite in sprites)
            {
                totalSpritesSize += sprite.width * sprite.transform.localScale.x;
            }
        }
        else
        {
            foreach (SpriteRoot sprite in sprites)
            {
                totalSpritesSize += sprite.height * sprite.transform.localScale.y;
            }
        }
        return totalSpritesSize;
    }
}
