/*
 * Eases Time.timeScale from its current value to FactorIn over TimeIn seconds, holds it, then
 * eases to FactorOut over TimeOut, ending at Duration. Times are measured in real seconds, so the
 * curve is not slowed by the scale it sets. Starting subscribes Update to the app's per-frame
 * event, and Update unsubscribes itself on the first frame after the config is cleared. Dynamic
 * mode uses Duration -1 to hold until StopDynamicSloMo sets an end time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SlowMotion
{
	[Serializable]
	public class Config
	{
		public float 	TimeIn;
		public float 	TimeOut;
		public float  	FactorIn;
		public float 	FactorOut;
		public float 	Duration;
	}
	
	/// <summary>
	/// Preset configs, selected by index; out-of-range indexes are ignored.
	/// </summary>
	public List<Config> typicalConfigs = new List<Config>();
	
	private Config	_cfg;
	
	private float 	_timeStarted;
	private float 	_currentTimeScale;
	private float 	_startingTimeScale;
	
	private App		_app;

	
	public void Init(App app)
	{
		_cfg = null;
		_app = app;
		_currentTimeScale = 1f;
	}
	
	private void Start()
	{
		if(_cfg == null)
			return;
		
		_startingTimeScale = Time.timeScale;
		_timeStarted = Time.realtimeSinceStartup;
		_app.unityApplication.OnUpdate += Update;
	}
	
	public void StartAutoSloMo(Config config)
	{
		_cfg = config;
		// A Duration longer than both ramps stretches them proportionally. For example, Duration 4
		// with TimeIn 1 and TimeOut 1 gives scale 2, so each ramp lasts 2 seconds and there is no
		// hold.
		if(_cfg.Duration > _cfg.TimeIn + _cfg.TimeOut)
		{
			float scale = _cfg.Duration / (_cfg.TimeIn + _cfg.TimeOut);
			_cfg.TimeIn *= scale;
			_cfg.TimeOut *= scale;
		}
		
		Start();
	}
	
	public void StartSloMoTypical(int index)
	{
		if(index >= typicalConfigs.Count || index < 0)
			return;
		
		StartAutoSloMo(typicalConfigs[index]);
	}
	
	public void StartTypicalDynamicSloMo(int index)
	{
		if(index < 0 || index >= typicalConfigs.Count)
			return;

		StartDynamicSloMo(typicalConfigs[index].TimeIn, typicalConfigs[index].FactorIn);
	}
	
	public void StartDynamicSloMo(float timeIn, float factorIn)
	{
		// A negative Duration keeps the hold branch active until StopDynamicSloMo replaces it.
		_cfg = new Config(){TimeIn = timeIn, FactorIn = factorIn, Duration = -1, FactorOut = 1};
		
		Start();
	}	
	
	public void StopTypicalDynamicSloMo(int index)
	{
		if(index < 0 || index >= typicalConfigs.Count)
			return;

		StopDynamicSloMo(typicalConfigs[index].TimeOut, typicalConfigs[index].FactorOut);	
	}
	
	public void StopDynamicSloMo(float timeOut, float factorOut)
	{
		if(_cfg == null)
			return;
		
		// Rewrites the active config so the ease-in is skipped and the ease-out starts now, from
		// the current scale.
		_cfg.TimeIn = 0f;
		_cfg.FactorIn = Time.timeScale;
		_cfg.FactorOut = factorOut;
		_cfg.TimeOut = timeOut;
		// For example, with 3 seconds elapsed and timeOut 0.5, Duration becomes 3.5 and the
		// ease-out runs from 3 to 3.5.
		_cfg.Duration = Time.realtimeSinceStartup - _timeStarted + timeOut;
	}
	
	public void Update()
	{
		if(_cfg == null)
		{
			_app.unityApplication.OnUpdate -= Update;
			return;
		}
		
		// Paused frames are skipped, but real time keeps advancing, so the curve can jump ahead on
		// resume.
		if(Time.timeScale == 0f)
		{
			return;
		}
		
		float time = Time.realtimeSinceStartup - _timeStarted;
		if(time <= _cfg.TimeIn) // IN anim
		{
			// Interpolates from the scale captured at Start toward FactorIn by the fraction of
			// TimeIn elapsed.
			_currentTimeScale = Mathf.Lerp(_startingTimeScale, _cfg.FactorIn, time / _cfg.TimeIn);
		}
		else if((time > _cfg.TimeIn &&
			         time < _cfg.Duration - _cfg.TimeOut) ||
			         _cfg.Duration < 0)
		{
			_currentTimeScale = _cfg.FactorIn;
		}
		else if(time >= _cfg.Duration - _cfg.TimeOut && _cfg.Duration > time)
		{
			// t is the fraction of the ease-out window elapsed, running from 0 to 1.
			float t = (time - (_cfg.Duration - _cfg.TimeOut)) / _cfg.TimeOut;
			_currentTimeScale = Mathf.Lerp(_cfg.FactorIn, _cfg.FactorOut, t);
		}
		else if(time >= _cfg.Duration)
		{
			_currentTimeScale = _cfg.FactorOut;
			// Clearing the config makes the next Update unsubscribe.
			_cfg = null;
		}
		
		Time.timeScale = _currentTimeScale;
	}
	
	public void Reset()
	{
		_cfg = null;
		Time.timeScale = 1f;
		_currentTimeScale = 1f;
	}
}
