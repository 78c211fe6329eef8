using System;
using UnityEngine;

/// <summary>
/// Passes on the frame update and the destruction of the object it sits on, so plain objects
/// such as TransformAnchor can follow a transform.
/// </summary>
public class Transmitter : MonoBehaviour
{
	public event Action OnUpdate;
	public event Action OnComponentDestroy;

	private void Update()
	{
		LangUtils.InvokeEvent(OnUpdate);
	}

	private void OnDestroy()
	{
		LangUtils.InvokeEvent(OnComponentDestroy);
		OnUpdate = null;
		OnComponentDestroy = null;
	}
}
