/// <summary>
/// An object that can be stepped through an animation and linked into an animation list
/// </summary>
public interface ISpriteAnimatable
{
	/// <summary>
	/// Advances the animation by the given time.
	/// </summary>
	/// <param name="time">The elapsed time</param>
	bool StepAnim(float time);

	/// <summary>
	/// Gets or sets the previous item in the list.
	/// </summary>
	ISpriteAnimatable prev { get; set; }

	/// <summary>
	/// Gets or sets the next item in the list.
	/// </summary>
	ISpriteAnimatable next { get; set; }
}
