/*
 * Displays the time left on a named global timer in a text label and destroys its own game object
 * once the timer is missing or expired. Nothing happens until Init supplies the timer id.
 */
using UnityEngine;
using System;

public class TimerTicker : MonoBehaviour
{
	public SpriteText text;
	private string _timerId;
	
	private bool _isInited;
	private int _lastUpdateSeconds = -1;
	
	public void Init(string timerId)
	{
		_timerId = timerId;
		_isInited = true;
	}
	
	void Update()
	{
		if(!_isInited || text == null)
			return;
		
		bool isAvailable = false;
		TimerState timerState = App.Instance().globalTimers.CheckTimer(_timerId, out isAvailable);
		if(timerState == TimerState.PresentButUnavailable)
		{
			text.Text = GlobalTimers.GetStringForUnavailableTime();
			return;
		} else if(timerState == TimerState.NotPresent)
		{
			Autokill();
			return;
		}
		
		TimeSpan timeleft = App.Instance().globalTimers.TimeLeft(_timerId);
		if(timeleft.TotalSeconds <= 0)
		{
			Autokill();
			return;
		}
		
		// Only the seconds component is compared, so the text is rebuilt once each time that
		// component changes.
		if(_lastUpdateSeconds == timeleft.Seconds)
			return;
		
		_lastUpdateSeconds = timeleft.Seconds;
		
		text.Text = GlobalTimers.GetStringByTimeSpan(timeleft, GlobalTimers.TimeFormat.DD_HH_MM_SS);
	}
	
	private void Autokill()
	{
		// Cleared so any later Update call returns immediately.
		_isInited = false;
		GameObjectCache.Destroy(this.gameObject);
	}
}
