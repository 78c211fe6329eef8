/*
 * Finishes after a fixed number of seconds, counted down by frame time once Start receives its
 * parameter. A zero or negative time finishes inside Start without subscribing to the update.
 */
using UnityEngine;

public class ActionWaitDelay<T>: ActionWait<T> {

	protected float timeRest;
	protected float time;

	public ActionWaitDelay(ActorsResolver resolver, float timeSec): base(resolver) {
		time = timeSec;
	}

	public override void Start(T param) {
		base.Start(param);
		timeRest = time;
		if (timeRest <= 0.0f) {
			Finish(); // мгновенное выполнение
		}
		else {
			_resolver.events.OnUpdate += OnUpdate;
		}
	}
	private void OnUpdate() {
		timeRest -= Time.deltaTime;
		if (timeRest <= 0.0f) {
			_resolver.events.OnUpdate -= OnUpdate;
			Finish();
		}
	}
	public override void Terminate() { // остановить принудительно
		_resolver.events.OnUpdate -= OnUpdate;
		base.Terminate();
	}
}
