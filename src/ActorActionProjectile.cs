using UnityEngine;
using System;

/// <summary>
/// This class resposible for transmitting a projectile from actor to the target.
/// </summary>
public class ActorActionProjectile : ActorAction
{
	private Actor			_actor;
	private Actor 			_target;
	private ActorProjectileProfile _profile;
	private Projectile		_proj;
	private Action<Vector3> _result;
	
	public ActorActionProjectile(ActorsResolver resolver, 
								 Actor target,
								 Actor actor,
								 ActorProjectileProfile profile,
	                             Action<Vector3> result) : base(resolver)
	{
		_actor = actor;
		_target = target;
		_profile = profile;
		_result = result;
	}

	/// <summary>
	/// Unsubscribes from Projectile events.
	/// </summary>
	private void Unsubscribe()
	{
		// The null check lets this run from both the reached handler and Release without
		// unsubscribing twice.
		if(null != _proj)
		{
			_proj.OnReached -= Handle_ProjectileReached;
			_proj = null;
		}
	}
	
	/// <summary>
	/// Processes Projectile OnReached event.
	/// </summary>
	private void Handle_ProjectileReached(Projectile proj)
	{
		// A self-guided projectile reports where its target transform is now; any other one
		// reports the fixed point it was aimed at.
		LangUtils.InvokeEvent(_result, _profile.selfGuided == 1 ? _proj.Target.position : _proj.TargetPosition);
			
		this.Unsubscribe();
		this.Finish();
	}
	
	/// <summary>
	/// Releases all subscrubers.
	/// </summary>
	protected override void Release()
	{
		this.Unsubscribe();
		
		base.Release();
	}
	
	/// <summary>
	/// Starts this instance that causes  loading the projectile to the scene.
	/// </summary>
	public override void Start()
	{
		base.Start();

		// Both ends must be alive at launch; a dead shooter or target ends the action at once with
		// no projectile.
		if(_actor.isAlive && _target.isAlive)
		{
			var form = _actor.GetView();
			var arrowDummy = form.dummies.arrowDummy;
			var projectileGO = GameObjectCache.Instantiate(_profile.prefab, arrowDummy.position, arrowDummy.rotation);
			
			// If the cache returns no object, the action ends here rather than waiting for an
			// OnReached that never comes.
			if(null == projectileGO)
			{
				this.Terminate();
				return;
			}
			
			var sc = _actor.GetState().reference.scale;
			projectileGO.transform.localScale = new Vector3(sc, sc, sc);
			
			_proj = projectileGO.GetComponent<Projectile>();

			// selfGuided == 1 follows the target's torso dummy; any other value flies to the
			// target's position at launch.
			if(_profile.selfGuided == 1)
			{
				_proj.Target = _target.GetView().dummies.torsoDummy;
				_proj.TargetPosition = _proj.Target.position;
			}
			else
			{
				_proj.TargetPosition = _target.GetView().position;
				_proj.Target = null;
			}

			// Only the vertical part of the launch velocity comes from the profile.
			_proj.InitialVelocity = new Vector3(0.0f, _profile.velocity, 0.0f);
			_proj.OnReached += Handle_ProjectileReached;
			_proj.Run();
		}
		else
		{
			this.Terminate();
		}
	}
}
