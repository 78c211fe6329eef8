// Stand-in for the EZGUI UI package: a sprite whose frames come from named animations (States) packed in an atlas.
using UnityEngine;

/// <summary>
/// Holds the sprite's animations, plays one by name and steps its frames with the real time,
/// putting each frame's UVs on the sprite.
/// </summary>
public class PackableSprite : SpriteRoot, ISpritePackable, ISpriteAnimatable
{
	public TextureAnim[] animations = new TextureAnim[0];

	protected TextureAnim curAnim;
	protected int curFrame;
	protected int cyclesLeft;
	protected float timeSinceLastFrame;
	protected bool animating;
	private float lastRealTime;

	public TextureAnim[] States
	{
		get { return animations; }
		set { animations = value; }
	}

	public ANCHOR_METHOD Anchor
	{
		get { return anchor; }
	}

	public bool SupportsArbitraryAnimations
	{
		get { return true; }
	}

	public ISpriteAnimatable prev { get; set; }

	public ISpriteAnimatable next { get; set; }

	/// <summary>
	/// The animation of that name, or null when the sprite has none.
	/// </summary>
	public TextureAnim GetAnim(string name)
	{
		for (int i = 0; i < animations.Length; i++)
		{
			if (animations[i] != null && animations[i].name == name)
			{
				return animations[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Starts the named animation from its first frame; an unknown name leaves the sprite as it is.
	/// </summary>
	public void PlayAnim(string name)
	{
		PlayAnim(GetAnim(name));
	}

	/// <summary>
	/// Starts the animation at that index; an index out of range leaves the sprite as it is.
	/// </summary>
	public void PlayAnim(int index)
	{
		PlayAnim(index >= 0 && index < animations.Length ? animations[index] : null);
	}

	void PlayAnim(TextureAnim anim)
	{
		if (anim == null)
		{
			return;
		}
		curAnim = anim;
		curFrame = 0;
		cyclesLeft = anim.loopCycles;
		timeSinceLastFrame = 0;
		lastRealTime = Time.realtimeSinceStartup;
		animating = anim.spriteFrames.Length > 1;
		ShowFrame();
	}

	protected virtual void Update()
	{
		if (animating)
		{
			float now = Time.realtimeSinceStartup;
			StepAnim(now - lastRealTime);
			lastRealTime = now;
		}
	}

	/// <summary>
	/// Advances the frames by the elapsed time; returns false once the animation has ended.
	/// </summary>
	public bool StepAnim(float time)
	{
		if (curAnim == null || !animating)
		{
			return false;
		}
		timeSinceLastFrame += time;
		float frameTime = 1f / curAnim.framerate;
		while (timeSinceLastFrame >= frameTime)
		{
			timeSinceLastFrame -= frameTime;
			curFrame++;
			if (curFrame >= curAnim.spriteFrames.Length)
			{
				if (cyclesLeft == 0)
				{
					curFrame = curAnim.spriteFrames.Length - 1;
					animating = false;
					ShowFrame();
					return false;
				}
				if (cyclesLeft > 0)
				{
					cyclesLeft--;
				}
				curFrame = 0;
			}
		}
		ShowFrame();
		return true;
	}

	private void ShowFrame()
	{
		if (curAnim.spriteFrames.Length > 0 && curAnim.spriteFrames[curFrame] != null)
		{
			SetUVs(curAnim.spriteFrames[curFrame].uvs);
		}
	}
}
