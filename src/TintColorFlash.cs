using System;
using UnityEngine;

/// <summary>
/// A short flash of an object's material through its _TintColor: the tint rises along a half sine
/// wave to maxSaturation and falls back to black over flashTime seconds of real time, so it also
/// runs while Time.timeScale is 0. The owner calls Update every frame. When the quality settings
/// turn interactive UI shaders off, nothing is tinted and the flash finishes at once.
/// </summary>
public class TintColorFlash
{
	public float flashTime = 0.575f;
	public float maxSaturation = 0.5f;

	public event Action OnFinish;

	private Material _material;
	private float _startTime;
	private bool _running;

	public void Start(App app, GameObject go)
	{
		if (!app.quality.UIInteractiveShadersEnabled)
		{
			LangUtils.InvokeEvent(OnFinish);
			return;
		}
		_material = go.renderer.material;
		_startTime = Time.realtimeSinceStartup;
		_running = true;
	}

	public void Update()
	{
		if (!_running)
		{
			return;
		}
		float t = (Time.realtimeSinceStartup - _startTime) / flashTime;
		if (t >= 1f)
		{
			// The tint ends at exactly black, so no colour is left on the material.
			_material.SetColor("_TintColor", new Color(0f, 0f, 0f, 0f));
			_running = false;
			LangUtils.InvokeEvent(OnFinish);
			return;
		}
		float saturation = Mathf.Sin(t * Mathf.PI) * maxSaturation;
		_material.SetColor("_TintColor", new Color(saturation, saturation, saturation, 0f));
	}
}
