/*
 * Does for an encounter token what the city handler does for a city. It walks to the token when
 * its interaction distance is not exactly 0, then locks input, meets the encounter that owns the
 * token, unlocks input, and finishes as the last step of the child sequence.
 */
using UnityEngine;

public class MapAction_HandleEncounterTokenTap : GameAction
{
	private MapContext ctx;
	
	private Token encounterToken;
	
	public MapAction_HandleEncounterTokenTap(MapContext mapContext, Token encounterToken)
	{
		ctx = mapContext;
		this.encounterToken = encounterToken;
	}
	
	public override void Start ()
	{
		base.Start ();
		
		MapOrdersResolver orderResolver = ctx.viewProcesses.Get<MapOrdersResolver>();
		float interactionDistance = orderResolver.GetInteractionDistance(encounterToken);
		bool needToMoveToSpecificPosition = !(interactionDistance.CompareTo(0f) == 0);
		
		ActionSequence meetEncounterSequence = new ActionSequence();
		
		if(needToMoveToSpecificPosition) meetEncounterSequence.Add(new MapAction_MoveHeroToToken(ctx, encounterToken));
		
		meetEncounterSequence.Add(new MapAction_LockMapInput(ctx));
		
		// MapAction_MeetEncounter calls Finish right after starting any mission dialog, not when
		// the dialog closes.
		meetEncounterSequence.Add(new MapAction_MeetEncounter(ctx, ctx.entities.GetOutterEntity<MapEncounter>(encounterToken)));
		
		meetEncounterSequence.Add(new MapAction_UnlockMapInput(ctx));
		
		meetEncounterSequence.Add(new ActionCall(Finish));
		
		AddChild(meetEncounterSequence);
		meetEncounterSequence.Start();
	}
}
