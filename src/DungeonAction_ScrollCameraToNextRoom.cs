/*
 * Scrolls the camera from the current room's view pose to the next room's. Both poses are sampled
 * when Start runs, not at construction, and are handed to a single camera lerp lasting scrolltime.
 */
using UnityEngine;

public class DungeonAction_ScrollCameraToNextRoom : ActionSequence
{
	private DungeonContext ctx;
	private float scrolltime;
    
    private Vector3 camPos_from;
    private Quaternion camRot_from;
    private Vector3 camPos_to;
    private Quaternion camRot_to;
	
	public DungeonAction_ScrollCameraToNextRoom(DungeonContext ctx, float scrolltime)
	{
		this.ctx = ctx;
        this.scrolltime = scrolltime;
	}
	
	public override void Start()
	{
        DungeonFlowResolver flow = ctx.processes.Get<DungeonFlowResolver>();
        flow.SampleViewCameraForSpecifiedRoom(flow.GetCurrentRoom(), out camPos_from, out camRot_from);
        flow.SampleViewCameraForSpecifiedRoom(flow.GetRoomNextToCurrent(), out camPos_to, out camRot_to);
        
        
       
        actions.Add(new DungeonAction_LerpCamera(ctx, camPos_from, camRot_from, camPos_to, camRot_to, scrolltime));
		
		base.Start();
	}
}
