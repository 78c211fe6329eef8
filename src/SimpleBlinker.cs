using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Blinks an object (the dungeon loot) with blinkColor through the _TintColor of the materials of
/// its renderers and their children. Run starts a blinking of blinkingDuration seconds whose
/// frequency, in blinks per second, goes linearly from blinkBeginFreq to blinkEndFreq; at the end
/// the tint is back to black.
/// </summary>
public class SimpleBlinker : MonoBehaviour
{
	public float blinkBeginFreq = 1f;
	public float blinkEndFreq = 5f;
	public float blinkingDuration = 1f;
	public Color blinkColor = Color.white;

	private List<Material> _materials = new List<Material>();
	private float _time;
	private float _phase;
	private bool _running;

	public void Run()
	{
		_materials.Clear();
		foreach (Renderer r in GetComponentsInChildren<Renderer>())
		{
			foreach (Material m in r.materials)
			{
				if (m.HasProperty("_TintColor"))
				{
					_materials.Add(m);
				}
			}
		}
		_time = 0f;
		_phase = 0f;
		_running = true;
	}

	private void Update()
	{
		if (!_running)
		{
			return;
		}
		_time += Time.deltaTime;
		if (_time >= blinkingDuration)
		{
			_running = false;
			SetTint(new Color(0f, 0f, 0f, 0f));
			return;
		}
		float freq = Mathf.Lerp(blinkBeginFreq, blinkEndFreq, _time / blinkingDuration);
		_phase += freq * Time.deltaTime;
		// Each blink is one period of a wave from black up to blinkColor and back.
		float k = 0.5f - 0.5f * Mathf.Cos(_phase * 2f * Mathf.PI);
		SetTint(new Color(blinkColor.r * k, blinkColor.g * k, blinkColor.b * k, 0f));
	}

	private void SetTint(Color color)
	{
		foreach (Material m in _materials)
		{
			m.SetColor("_TintColor", color);
		}
	}
}
