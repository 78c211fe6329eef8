// Stand-in for the EZGUI UI package: a named sprite animation, a row of frames played at a frame rate.
public class TextureAnim
{
	public string name;
	public float framerate = 15f;
	/// <summary>
	/// How many times the animation repeats after the first run; -1 loops forever.
	/// </summary>
	public int loopCycles;
	public CSpriteFrame[] spriteFrames = new CSpriteFrame[0];

	public TextureAnim()
	{
	}
}
