/*
 * Spawns a coloured floating text label from a Resources prefab and toggles its visibility.
 */
using System;
using UnityEngine;

public class Text : MonoBehaviour
{
    public void SetVisible(bool value)
    {
        GetComponent<MeshRenderer>().enabled = value;
    }

    /// <summary>
    /// Places the label half a unit above pos and shrinks it to 0.015 of the prefab's scale.
    /// </summary>
    public static Text ShowText(string text, Vector3 pos, Color color)
    {
        GameObject textObject = UnityEngine.Object.Instantiate(Resources.Load("Entities/Combat/Stuff/Text")) as GameObject;
        SpriteText textSprite = textObject.GetComponent<SpriteText>();
        textSprite.Text = text;
        textObject.GetComponent<MeshRenderer>().material.color = color;
        textObject.transform.position = pos + new Vector3(0, 0.5f, 0);
        textObject.transform.localScale *= 0.015f;
        return textObject.GetComponent<Text>();
    }
}
