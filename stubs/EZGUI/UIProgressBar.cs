// Stand-in for the EZGUI UI package: a bar that shows a value from 0 to 1 (kept, not drawn).
using UnityEngine;

public class UIProgressBar : AutoSpriteControlBase
{
	protected float m_value;

	/// <summary>
	/// The fill, clamped to 0..1.
	/// </summary>
	public float Value
	{
		get { return m_value; }
		set { m_value = Mathf.Clamp01(value); }
	}
}
