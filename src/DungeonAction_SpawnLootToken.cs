/*
 * Creates a token bound to a spawned loot object, using "token_" plus the loot id as its id and
 * the loot id as its outer entity id. It binds the token to the scene, adds it to the context's
 * entities and finishes within the same Start.
 */
using UnityEngine;

public class DungeonAction_SpawnLootToken : GameAction
{
	public DungeonAction_SpawnLootToken(DungeonContext ctx, GameObject go, DungeonLoot loot)
	{
		_go = go;
		_loot = loot;
		_ctx = ctx;
	}
	
	public override void Start()
	{
		base.Start();
		
		Token token = new Token();
		token.preCached = true;
		token.Configure(new Token.Configuration()
		{
				type = Token.TokenType.BindedToGameObject,
				bindedGameObject = _go,
				id = "token_" + _loot.id,
				location = new Location(_go.transform),
				outterEntityId = _loot.id,
		});
		token.BindToScene();
		_ctx.entities.Add(token);
		Finish();
	}
	
	private GameObject _go;
	private DungeonLoot _loot;		
	private DungeonContext _ctx;	
}
