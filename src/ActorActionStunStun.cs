/// <summary>
/// Holds an actor in its stun animation, with an optional effect on the head dummy, until the
/// action is ended from outside. A dead actor terminates at once.
/// </summary>
public class ActorActionStunStun : ActorAction
{
	private ActorStunProfile _profile;
	private Actor _actor;
	private ActorFX _actorfx;


	public ActorActionStunStun(ActorsResolver resolver, ActorStunProfile profile, Actor actor) : base(resolver)
	{
		_profile= profile;
		_actor= actor;		
	}

	public override void Start ()
	{
		base.Start();
		if (_actor.isAlive)
		{
			_actor.GetView().PlayAnimation(_profile.animProfile.animationName);			
			if(0 != _profile.showEffect)
			{
				_actorfx= new ActorFX(DungeonUtils.LoadFXPrefab(_resolver.ctx.app.conf.globalEffects.stunEffectName));
				_actorfx.Start(_actor.GetView().dummies.headDummy.gameObject);
			}
		}
		else
		{
			Terminate();
		}
	}

	protected override void Release()
	{
		// The effect exists only when showEffect was set at start.
		if (null!=_actorfx)
		{
			_actorfx.Terminate();
		}

		base.Release();
	}
}
