using UnityEngine;

/// <summary>
/// Shakes the camera it sits on. ShakeIfExist reaches the shaker of the current scene and does
/// nothing when there is none. The shake is a random offset of the local position that shrinks
/// linearly from magnitude to 0 over duration seconds; it is added after the camera has been
/// placed for the frame (LateUpdate) and taken back in the next Update, so it never accumulates.
/// </summary>
public class CamShaker : MonoBehaviour
{
	private static CamShaker _instance;

	private float _magnitude;
	private float _duration;
	private float _timeLeft;
	private Vector3 _offset = Vector3.zero;
	private Vector3 _shakenPosition;

	public static void ShakeIfExist(float magnitude, float duration)
	{
		if (_instance != null)
		{
			_instance.Shake(magnitude, duration);
		}
	}

	/// <summary>
	/// A new shake replaces one still running.
	/// </summary>
	public void Shake(float magnitude, float duration)
	{
		_magnitude = magnitude;
		_duration = duration;
		_timeLeft = duration;
	}

	private void OnEnable()
	{
		_instance = this;
	}

	private void OnDisable()
	{
		if (_instance == this)
		{
			_instance = null;
		}
		RemoveOffset();
	}

	private void Update()
	{
		RemoveOffset();
	}

	private void LateUpdate()
	{
		if (_timeLeft <= 0f)
		{
			return;
		}
		_timeLeft -= Time.deltaTime;
		float strength = _duration > 0f ? _magnitude * Mathf.Max(_timeLeft, 0f) / _duration : 0f;
		_offset = Random.insideUnitSphere * strength;
		_shakenPosition = transform.localPosition + _offset;
		transform.localPosition = _shakenPosition;
	}

	/// <summary>
	/// The offset is taken back only while the camera still stands where the shake put it; a
	/// camera placed anew since then has no offset left in it.
	/// </summary>
	private void RemoveOffset()
	{
		if (_offset != Vector3.zero && transform.localPosition == _shakenPosition)
		{
			transform.localPosition -= _offset;
		}
		_offset = Vector3.zero;
	}
}
