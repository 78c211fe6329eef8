using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Animates a UI object by curves: local position x/y, local scale x/y, rotation about z and the
/// alpha of its sprites and texts. Each property is written only while its Animate flag is on.
/// Times are in seconds of real time, so the curves keep playing while Time.timeScale is 0.
/// Play(1) runs the curves from 0 to the end, Play(-1) from the end back to 0; OnFinish is raised
/// when the end of the play direction is reached.
/// </summary>
public class UIAnimationCurves : MonoBehaviour
{
	public bool AnimatePositionX;
	public bool AnimatePositionY;
	public bool AnimateScaleX;
	public bool AnimateScaleY;
	public bool AnimateRotationZ;
	public bool AnimateColorA;
	// When on, CollectElements also takes the sprites and texts of all children.
	public bool AnimateColorChildren;

	public AnimationCurve PositionX = new AnimationCurve();
	public AnimationCurve PositionY = new AnimationCurve();
	public AnimationCurve ScaleX = new AnimationCurve();
	public AnimationCurve ScaleY = new AnimationCurve();
	public AnimationCurve RotationZ = new AnimationCurve();
	public AnimationCurve ColorA = new AnimationCurve();

	public event Action OnFinish;

	private class Element
	{
		public SpriteRoot sprite;
		public SpriteText text;
		public Color baseColor;
	}

	private List<Element> _elements = new List<Element>();
	private float _length;
	// Seconds played in the current direction: 0 is the start of the play, _length its end.
	private float _time;
	private int _direction = 1;
	private bool _playing;
	private float _lastRealtime;

	private void Awake()
	{
		CalculateAnimationTime();
		CollectElements();
	}

	/// <summary>
	/// The animation lasts until the last key of the longest curve.
	/// </summary>
	public void CalculateAnimationTime()
	{
		_length = 0f;
		foreach (AnimationCurve curve in new AnimationCurve[] { PositionX, PositionY, ScaleX, ScaleY, RotationZ, ColorA })
		{
			if (curve != null && curve.length > 0)
			{
				_length = Mathf.Max(_length, curve[curve.length - 1].time);
			}
		}
	}

	/// <summary>
	/// Takes the sprites and texts whose alpha is animated, with their current colours as base
	/// colours: those of this object, and with AnimateColorChildren those of all children too.
	/// </summary>
	public void CollectElements()
	{
		_elements.Clear();
		SpriteRoot[] sprites = AnimateColorChildren ? GetComponentsInChildren<SpriteRoot>() : GetComponents<SpriteRoot>();
		foreach (SpriteRoot sprite in sprites)
		{
			_elements.Add(new Element { sprite = sprite, baseColor = sprite.Color });
		}
		SpriteText[] texts = AnimateColorChildren ? GetComponentsInChildren<SpriteText>() : GetComponents<SpriteText>();
		foreach (SpriteText text in texts)
		{
			_elements.Add(new Element { text = text, baseColor = text.Color });
		}
	}

	/// <summary>
	/// Every collected element takes this colour; while alpha is animated only its red, green and
	/// blue are kept.
	/// </summary>
	public void SetBaseColor(Color color)
	{
		foreach (Element element in _elements)
		{
			element.baseColor = color;
			if (!AnimateColorA) SetElementColor(element, color);
		}
		if (AnimateColorA) Sample(CurveTime());
	}

	public void Play()
	{
		Play(1);
	}

	/// <summary>
	/// A direction of 1 plays forward and -1 backward, both from the start of that direction.
	/// </summary>
	public void Play(int direction)
	{
		_direction = direction < 0 ? -1 : 1;
		_time = 0f;
		_playing = true;
		_lastRealtime = Time.realtimeSinceStartup;
		Sample(CurveTime());
	}

	/// <summary>
	/// Stops where it is, without raising OnFinish.
	/// </summary>
	public void Stop()
	{
		_playing = false;
	}

	/// <summary>
	/// Moves to the given number of seconds into the current play direction.
	/// </summary>
	public void SetTime(float time)
	{
		_time = Mathf.Clamp(time, 0f, _length);
		Sample(CurveTime());
	}

	/// <summary>
	/// 0 is the start and 1 the end of the current play direction, so after Play(-1) a relative
	/// time of 1 shows the curves at their first key. A playing animation that reaches its end
	/// this way finishes on its next update.
	/// </summary>
	public void SetRelativeTime(float relativeTime)
	{
		SetTime(relativeTime * _length);
	}

	/// <summary>
	/// Writes every animated property at the given curve time, in seconds, without touching play
	/// state.
	/// </summary>
	public void Sample(float time)
	{
		Transform t = transform;
		if (AnimatePositionX || AnimatePositionY)
		{
			Vector3 position = t.localPosition;
			if (AnimatePositionX) position.x = PositionX.Evaluate(time);
			if (AnimatePositionY) position.y = PositionY.Evaluate(time);
			t.localPosition = position;
		}
		if (AnimateScaleX || AnimateScaleY)
		{
			Vector3 scale = t.localScale;
			if (AnimateScaleX) scale.x = ScaleX.Evaluate(time);
			if (AnimateScaleY) scale.y = ScaleY.Evaluate(time);
			t.localScale = scale;
		}
		if (AnimateRotationZ)
		{
			Vector3 angles = t.localEulerAngles;
			t.localEulerAngles = new Vector3(angles.x, angles.y, RotationZ.Evaluate(time));
		}
		if (AnimateColorA)
		{
			foreach (Element element in _elements)
			{
				Color color = element.baseColor;
				color.a = ColorA.Evaluate(time);
				SetElementColor(element, color);
			}
		}
	}

	private static void SetElementColor(Element element, Color color)
	{
		if (element.sprite != null) element.sprite.SetColor(color);
		if (element.text != null) element.text.SetColor(color);
	}

	private float CurveTime()
	{
		return _direction > 0 ? _time : _length - _time;
	}

	private void Update()
	{
		if (!_playing)
		{
			return;
		}
		float now = Time.realtimeSinceStartup;
		_time += now - _lastRealtime;
		_lastRealtime = now;
		if (_time >= _length)
		{
			_time = _length;
			_playing = false;
			Sample(CurveTime());
			LangUtils.InvokeEvent(OnFinish);
		}
		else
		{
			Sample(CurveTime());
		}
	}
}
