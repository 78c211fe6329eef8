/*
 * Lays out its sprites in one centred row, left to right in list order, with a fixed gap between
 * neighbours.
 */
using UnityEngine;
using System.Collections.Generic;   

public class UIHorizontalAlligner : MonoBehaviour
{
	public float spacing;
	public List<SpriteRoot> sprites= new List<SpriteRoot>();

	private Transform _selfTransform;

	public UIHorizontalAlligner()
	{
	}

	private void Awake()
	{
		_selfTransform = transform;
	}

	// Use this for initialization
	void Start ()
	{
		Reposition();
	}
	
	public void AddSprite(SpriteRoot newSprite)
	{
		if(newSprite == null)
		{
			return;
		}
		
		newSprite.transform.parent = _selfTransform;
		newSprite.transform.localPosition = Vector3.zero;
		sprites.Add(newSprite);
		
		Reposition();	
	}

	public void Reposition()
	{
		// Row width is the sum of the widths plus one gap per pair. Two 10-wide sprites with
		// spacing 4 give 24, so they sit at x = -7 and x = 7, keep their y and get z = 0.
		float length = spacing*(sprites.Count-1);
		foreach (SpriteRoot sprite in sprites)
		{
			length += sprite.width;
		}
		
		float pos = -length/2;
		foreach (SpriteRoot sprite in sprites)
		{
			float z = sprite.transform.localPosition.y;
			float x = pos + sprite.width/2;
			sprite.transform.localPosition = new Vector3(x,z,0);
			
			pos += sprite.width;
			pos += spacing;
		}
	}
}
