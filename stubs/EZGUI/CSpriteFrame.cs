// Stand-in for the EZGUI UI package: one frame of a sprite animation, a rectangle of the atlas.
using UnityEngine;

public class CSpriteFrame
{
	public Rect uvs = new Rect(0, 0, 1, 1);

	public CSpriteFrame()
	{
	}
}
