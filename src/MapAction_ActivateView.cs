/*
 * Brings the global map up. It queues a fixed series of steps that lock input, load the map scene
 * and restore fog of war from saved bytes. The steps then spawn every token, initialise the
 * camera, refresh encounters, mines and interactive objects, scroll to the hero and hand off to
 * MapAction_Intro. The class also reports completion and progress through the async-operation
 * interface, and passes itself to the level-load step. Input is still locked when this sequence
 * ends; the unlock is one of the intro's steps.
 */
using UnityEngine;

public class MapAction_ActivateView : ActionSequence, ContextAsyncOperation
{
	private MapContext ctx;
	
	public MapAction_ActivateView(MapContext ctx)
	{
		this.ctx = ctx;
	}
	
	public bool isDone
	{
		get
		{
			// Done means any state after Started.
			return (int)actionState > (int)ActionState.Started;
		}
	}
	
	public float progress
	{
		get
		{
			// Fraction of queued steps already passed: with 12 steps and the pointer at 3 this
			// gives 0.25. An empty queue reports 1, so it never divides by zero.
			return actions.Count == 0 ? 1 : (float)curActionPtr / (float)actions.Count;	
		}
	}
	
	public override void Start ()
	{
		Add(new MapAction_LockMapInput(ctx));
		
		Add(new ActionLoadLevel("GlobalMap", this, ActionLoadLevel.WaitType.WAIT_SCENE, true));
		Add(new ActionWait1Frame());
		Add(new ActionCall(
			()=>
			{
				// This runs after the scene load and a one-frame wait, so the fog object in the
				// new scene can be found. Saved fog data is applied only when both the object and
				// the bytes exist.
				ctx.fogOfWar = UnityEngine.Object.FindObjectOfType(typeof(FogOfWarBase)) as FogOfWarBase;
				
				if(ctx.fogOfWar != null)
				{
					byte[] bytes = ctx.app.fowData;
					if(bytes != null) ctx.fogOfWar.Deserialize(bytes);
				}
				
			}));
		
		bool shouldCameraScrollToHero = false;
		foreach(var token in ctx.entities.GetAll<Token>())
		{
			Add (new ActionSpawnToken(token));
			// Only the tokens present when Start runs are queued. Any token spawned from a prefab
			// adds one extra frame wait before the camera is initialised.
			shouldCameraScrollToHero |= token.type == Token.TokenType.SpawnedFromPrefab;
		}
		
		if(shouldCameraScrollToHero) Add (new ActionWait1Frame());
		
		Add(new ActionCall(()=>ctx.viewProcesses.Get<MapCameraController>().Init()));
		
		Add(new MapAction_UpdateMapEncountersState(ctx));
		Add(new MapAction_UpdateMinesOnStart(ctx));
		
		Add(new ActionCall(
			()=>
			{
				if (ctx.interactiveObjects != null && ctx.interactiveObjects.Count > 0) 
				{
					foreach (var o in ctx.interactiveObjects) 
					{
						o.AppearOnMap(AppearanceAnimation.None);	
					}
				}
			}));
		
		Add(new ActionWait1Frame());
		
		Add(new ActionCall(()=>ctx.app.socialHandler.SendAchievements()));
		
		Add(new ActionWait1Frame());
		
		Add(new ActionCall(()=>SetupCameraRestrictions()));
		
		Add(new MapAction_ScrollCameraToToken(ctx, ctx.heroToken, 1f));
		
		Add(new ActionCall(()=>
			{
				ctx.app.soundManager.PlayMusicByID("MapMusic");
				// The intro is started on its own rather than queued, so this sequence does not
				// wait for it.
				new MapAction_Intro(ctx).Start();
			}));
		
		// Every step is queued before the base Start is called.
		base.Start ();
	}
	
	private void SetupCameraRestrictions()
	{
		// The camera bounds come from the token tagged CameraRestrict. A collider that is not a
		// BoxCollider reaches SetRestrictions as null through the as cast.
		Token collider = ctx.entities.FindEntityByTags<Token>("CameraRestrict");
		ctx.viewProcesses.Get<MapCameraController>().SetRestrictions(collider.GetCollider() as BoxCollider);
	}
}
