/// <summary>
/// Binds its token to the scene and finishes within Start.
/// </summary>
public class ActionSpawnToken : GameAction
{
	private Token _token;

	public ActionSpawnToken(Token token)
	{
		_token = token;
	}

	public override void Start()
	{
		_token.BindToScene();
		Finish();
	}
}
