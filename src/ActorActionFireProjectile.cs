/*
 * Fires a projectile from the actor's arrow dummy at a target point and finishes when the
 * projectile reports it has reached it. A dead actor or a failed instantiation finishes at once.
 * The projectile gets an upward initial speed from the profile, and release unsubscribes from it.
 */
using UnityEngine;

public class ActorActionFireProjectile: ActionWait<Vector3> {

	public Actor actor;
	public Projectile proj;
	public Vector3 startPosition;

	private ActorProjectileProfile _projectileProfile;

	public ActorActionFireProjectile(ActorsResolver resolver, Actor actor, ActorProjectileProfile projectileProfile): base(resolver) {
		this.actor = actor;
		_projectileProfile = projectileProfile;
	}

	void Handle_ProjectileReached(Projectile proj) {
		Finish();
	}

	protected override void Release() {
		if (proj != null) {
			proj.OnReached -= Handle_ProjectileReached;
			proj = null;
		}
		base.Release();
	}
	public override void Start(Vector3 position) {
		base.Start(position);
		if (!actor.isAlive) {
			Finish();
			return;
		}
		Transform dummy = actor.GetView().dummies.arrowDummy;
		startPosition = dummy.position;
		GameObject go = GameObjectCache.Instantiate(_projectileProfile.prefab, dummy.position, dummy.rotation) as GameObject;
		if (null == go) {
			Finish();
			return;
		}

		// Overwrites the instance's local scale with the actor's reference scale on all three
		// axes, so a scale of 1.5 gives (1.5, 1.5, 1.5).
		float scale = actor.GetState().reference.scale;
		go.transform.localScale = new Vector3(scale, scale, scale);

		proj = go.GetComponent<Projectile>();
		proj.TargetPosition = position;
		proj.InitialVelocity = new Vector3(0.0f, _projectileProfile.velocity, 0.0f);
		proj.OnReached += Handle_ProjectileReached;
		proj.Run();
	}
}
