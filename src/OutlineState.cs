/// <summary>
/// Outline highlight of a character. OutlineType numbers the two constant highlight channels of
/// CharacterMeshSetup, as Actor.View.SetConstantHighlight takes them: SIMPLE is the first channel,
/// BLINK the second.
/// </summary>
public class OutlineState
{
	public static class OutlineType
	{
		public const int SIMPLE = 1;
		public const int BLINK = 2;
	}
}
