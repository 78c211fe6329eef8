/*
 * Exercises GlobalTimers on a component made fresh for each test, since xUnit builds a new class
 * instance per test. Timers are registered by id, advanced by engine frames and sped up, then
 * checked for presence, expiry, time left and callbacks. A static formatter turns spans into
 * countdown or single-unit text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Global timers: mine income, mission cooldowns, hero training.
public class TimersTests : EngineTest
{
	readonly GlobalTimers timers;

	public TimersTests()
	{
		timers = new GameObject("App").AddComponent<GlobalTimers>();
	}

	[Fact]
	public void TimerFinishesOnceItsTimeIsSpedUpAndCallsBackOnce()
	{
		List<string> finished = new List<string>();
		timers.RegisterTimerDurationFromNow("mine", 60);
		timers.AddTimerCallback("mine", finished.Add);
		// The callback is added twice, yet the finished list ends with one entry.
		timers.AddTimerCallback("mine", finished.Add);
		bool expired;

		Frames(2);
		Assert.Equal(TimerState.Present, timers.CheckTimer("mine", out expired));
		Assert.False(expired);
		Assert.InRange(timers.TimeLeft("mine").TotalSeconds, 55, 60);
		Assert.Empty(finished);

		// Speeding up by the full 60 seconds expires the timer within the next frames, and it
		// stays Present with expired set.
		timers.SpeedupTimer("mine", TimeSpan.FromSeconds(60), true);
		Frames(2);
		Assert.Equal(TimerState.Present, timers.CheckTimer("mine", out expired));
		Assert.True(expired);
		Assert.Equal(new[] { "mine" }, finished);
	}

	[Fact]
	public void UnknownTimerIsNotPresentAndTakesNoCallback()
	{
		bool expired, called = false;
		timers.AddTimerCallback("none", id => called = true);
		timers.RegisterTimerDurationFromNow("gone", 0);
		timers.UnregisterTimer("gone");
		Frames(1);

		Assert.Equal(TimerState.NotPresent, timers.CheckTimer("gone", out expired));
		Assert.False(expired);
		// An unknown id yields TimeSpan.MinValue for time left.
		Assert.Equal(TimeSpan.MinValue, timers.TimeLeft("none"));
		Assert.False(called);
	}

	[Fact]
	public void TimeLeftIsShownAsCountdownOrLargestUnit()
	{
		TimeSpan t = new TimeSpan(1, 2, 3, 4);
		Assert.Equal("1d 02:03:04", GlobalTimers.GetStringByTimeSpan(t, GlobalTimers.TimeFormat.DD_HH_MM_SS));
		// A negative span shows as zero, not as a negative countdown.
		Assert.Equal("00:00:00", GlobalTimers.GetStringByTimeSpan(TimeSpan.FromSeconds(-5), GlobalTimers.TimeFormat.DD_HH_MM_SS));
		Assert.Equal("1 d", GlobalTimers.GetStringByTimeSpan(t, GlobalTimers.TimeFormat.XX_UNITS));
		// 30.5 minutes shows as "30 min": only the largest unit, in whole units.
		Assert.Equal("30 min", GlobalTimers.GetStringByTimeSpan(TimeSpan.FromMinutes(30.5), GlobalTimers.TimeFormat.XX_UNITS));
	}
}
