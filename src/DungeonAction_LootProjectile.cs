/*
 * Flies a given object along a ballistic arc to a target position and finishes when the projectile
 * reports arrival. If the object is null, it finishes at once. An existing BallisticProjectile
 * component is reused, and one is added only if the object lacks it.
 */
using UnityEngine;

public class DungeonAction_LootProjectile: GameAction
{
	public DungeonAction_LootProjectile(GameObject go, Vector3 finishPos)
	{
		_go = go;
		_finishPos = finishPos;
	}
	private void Handle_ProjectileReached(Projectile proj)
	{
		_go = null;
		Finish();
	}
	public override void Start()
	{
		base.Start();
		if (null != _go)
		{
			BallisticProjectile projectile = _go.GetComponent<BallisticProjectile>();
			if (null == projectile)
			{
				projectile = _go.AddComponent<BallisticProjectile>();
			}
			projectile.trajectoryHeight = 2f;
			projectile.TargetPosition = 			_finishPos;
			projectile.InitialVelocity = 			new Vector3(0f,15f, 0);
			projectile.followTraectoryOrientation = false;
			// Finish happens only through this arrival callback, so the action stays running while
			// the object flies.
			projectile.OnReached += Handle_ProjectileReached;
			projectile.Run();			
		}
		else
		{
			Finish();
		}
		
		
		
	}
	
	private GameObject _go;
	private Vector3 _finishPos;
}
