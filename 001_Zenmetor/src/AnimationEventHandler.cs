using System;
using UnityEngine;

/// <summary>
/// Delegate to execute during animation events
/// </summary>
/// <param name='eventParams'>
/// event parameter passed to executee - contains optional params
/// </param>
public delegate void OnAnimationEventCallback(AnimationEventHandler.EventParameters eventParams);
