using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Named countdowns on real (trusted) time, kept across sessions in the save: mine income and
/// ownership, mission cooldowns, hero training. A timer is registered with its end time, checked,
/// sped up and unregistered by its id; callbacks added to a timer are called once, with the id,
/// when it runs out. While the trusted time is unavailable every timer reads as present but
/// unavailable and no callback fires. Sits on App's object.
/// </summary>
public class GlobalTimers : MonoBehaviour
{
	public enum TimeFormat
	{
		/// <summary>
		/// "01:02:03", or "2d 01:02:03" from one day up; for countdowns.
		/// </summary>
		DD_HH_MM_SS,
		/// <summary>
		/// The largest whole unit, like "30 min", "1 h" or "2 d"; for durations.
		/// </summary>
		XX_UNITS
	}

	/// <summary>
	/// A saved timer.
	/// </summary>
	[Serializable]
	[XmlType("GlobalTimers.Timer")]
	public class Timer
	{
		public string id;
		/// <summary>
		/// UTC end time.
		/// </summary>
		public DateTime end;
	}

	/// <summary>
	/// The timers as saved; callbacks are not saved, their owners add them again after loading.
	/// </summary>
	[Serializable]
	[XmlType("GlobalTimers.SaveData")]
	public class SaveData
	{
		public List<Timer> timers = new List<Timer>();
	}

	private class Entry
	{
		public DateTime end;
		public Action<string> callbacks;
	}

	private Dictionary<string, Entry> _timers = new Dictionary<string, Entry>();

	/// <summary>
	/// Starts with no timers; the saved ones come with Deserialize.
	/// </summary>
	public void Init()
	{
		_timers.Clear();
	}

	/// <summary>
	/// The trusted current time, UTC, or DateTime.MinValue while it is unavailable.
	/// </summary>
	public DateTime CurrentTime()
	{
		return App.GetTrustedCurrentTime();
	}

	public bool IsTimeAvailable()
	{
		return App.IsServerTimeAvailable();
	}

	/// <summary>
	/// Starts the timer, or starts it again, to run out the given seconds from now. A timer started
	/// again keeps no callbacks.
	/// </summary>
	public void RegisterTimerDurationFromNow(string timerId, int seconds)
	{
		_timers[timerId] = new Entry() { end = CurrentTime().AddSeconds(seconds) };
	}

	public void UnregisterTimer(string timerId)
	{
		_timers.Remove(timerId);
	}

	/// <summary>
	/// Adds a callback, called with the timer's id once the timer runs out; a callback already
	/// added to the timer is not added twice. Unknown timers take no callbacks.
	/// </summary>
	public void AddTimerCallback(string timerId, Action<string> callback)
	{
		Entry entry;
		if (_timers.TryGetValue(timerId, out entry))
		{
			entry.callbacks -= callback;
			entry.callbacks += callback;
		}
	}

	/// <summary>
	/// Tells whether the timer is there and, through expired, whether it has run out. Expired is
	/// false for a timer that is not there or whose time is unavailable.
	/// </summary>
	public TimerState CheckTimer(string timerId, out bool expired)
	{
		expired = false;
		Entry entry;
		if (!_timers.TryGetValue(timerId, out entry))
			return TimerState.NotPresent;

		if (!IsTimeAvailable())
			return TimerState.PresentButUnavailable;

		expired = CurrentTime() >= entry.end;
		return TimerState.Present;
	}

	/// <summary>
	/// Time until the timer runs out, zero or less once it has; TimeSpan.MinValue when the timer is
	/// not there or the time is unavailable.
	/// </summary>
	public TimeSpan TimeLeft(string timerId)
	{
		Entry entry;
		if (!_timers.TryGetValue(timerId, out entry) || !IsTimeAvailable())
			return TimeSpan.MinValue;

		return entry.end - CurrentTime();
	}

	/// <summary>
	/// Brings the timer's end nearer by the time; a free speed-up is logged as such.
	/// </summary>
	public void SpeedupTimer(string timerId, TimeSpan time, bool free)
	{
		Entry entry;
		if (_timers.TryGetValue(timerId, out entry))
		{
			entry.end -= time;
			Debug.Log(string.Format("Timer {0} sped up by {1}{2}", timerId, time, free ? " for free" : string.Empty));
		}
	}

	/// <summary>
	/// Makes every timer run out now; their callbacks fire on the next update.
	/// </summary>
	public void FinishAllTimers()
	{
		DateTime now = CurrentTime();
		foreach (Entry entry in _timers.Values)
		{
			if (entry.end > now)
				entry.end = now;
		}
	}

	public SaveData Serialize()
	{
		SaveData data = new SaveData();
		foreach (KeyValuePair<string, Entry> pair in _timers)
		{
			data.timers.Add(new Timer() { id = pair.Key, end = pair.Value.end });
		}
		return data;
	}

	/// <summary>
	/// Replaces the timers with the saved ones. Returns false, keeping the current timers, when
	/// there is no saved data.
	/// </summary>
	public bool Deserialize(SaveData data)
	{
		if (data == null || data.timers == null)
			return false;

		_timers.Clear();
		foreach (Timer timer in data.timers)
		{
			_timers[timer.id] = new Entry() { end = DateTime.SpecifyKind(timer.end, DateTimeKind.Utc) };
		}
		return true;
	}

	public void FlushTimersToLog()
	{
		StringBuilder log = new StringBuilder("Timers:");
		foreach (KeyValuePair<string, Entry> pair in _timers)
		{
			log.AppendFormat("\n  {0}: ends {1:u}, left {2}", pair.Key, pair.Value.end, TimeLeft(pair.Key));
		}
		Debug.Log(log.ToString());
	}

	public static string GetStringByTimeSpan(TimeSpan time, TimeFormat format)
	{
		if (time < TimeSpan.Zero)
			time = TimeSpan.Zero;

		switch (format)
		{
			case TimeFormat.XX_UNITS:
				if (time.TotalDays >= 1)
					return string.Format("{0} d", (int)time.TotalDays);
				if (time.TotalHours >= 1)
					return string.Format("{0} h", (int)time.TotalHours);
				if (time.TotalMinutes >= 1)
					return string.Format("{0} min", (int)time.TotalMinutes);
				return string.Format("{0} sec", (int)time.TotalSeconds);

			default:
				if (time.Days > 0)
					return string.Format("{0}d {1:00}:{2:00}:{3:00}", time.Days, time.Hours, time.Minutes, time.Seconds);
				return string.Format("{0:00}:{1:00}:{2:00}", time.Hours, time.Minutes, time.Seconds);
		}
	}

	/// <summary>
	/// Shown in place of a countdown while the trusted time is unavailable.
	/// </summary>
	public static string GetStringForUnavailableTime()
	{
		return "--:--:--";
	}

	/// <summary>
	/// Calls the callbacks of the timers that have run out, each callback once; callbacks often
	/// unregister their timer.
	/// </summary>
	private void Update()
	{
		if (!IsTimeAvailable())
			return;

		DateTime now = CurrentTime();
		List<string> expired = null;
		foreach (KeyValuePair<string, Entry> pair in _timers)
		{
			if (pair.Value.callbacks != null && now >= pair.Value.end)
			{
				if (expired == null)
					expired = new List<string>();
				expired.Add(pair.Key);
			}
		}
		if (expired == null)
			return;

		foreach (string timerId in expired)
		{
			Entry entry;
			if (!_timers.TryGetValue(timerId, out entry))
				continue;
			Action<string> callbacks = entry.callbacks;
			entry.callbacks = null;
			LangUtils.InvokeEvent(callbacks, timerId);
		}
	}
}
