/*
 * Drives ActionSequence with a Step action that finishes only when the test calls Done. Each child
 * should start when the one before it finishes, the sequence should finish after its last child,
 * and Terminate should end every child and block a restart.
 */
using System;
using Xunit;

// The game's scripted actions: every battle and map step runs as a chain of them.
public class GameActionTests
{
	class Step : GameAction
	{
		public void Done() { Finish(); }
	}

	[Fact]
	public void SequenceStartsEachActionWhenThePreviousFinishes()
	{
		Step a = new Step(), b = new Step();
		ActionSequence seq = new ActionSequence(a, b);
		bool finished = false;
		seq.OnFinish += _ => finished = true;

		seq.Start();
		Assert.Equal(ActionState.Started, a.actionState);
		// B waits in Created until a finishes.
		Assert.Equal(ActionState.Created, b.actionState);
		a.Done();
		Assert.Equal(ActionState.Started, b.actionState);
		Assert.False(finished);
		b.Done();
		Assert.True(finished);
		Assert.Equal(ActionState.Finished, seq.actionState);
	}

	[Fact]
	public void TerminatedSequenceStopsTheRestAndCannotStartAgain()
	{
		Step a = new Step(), b = new Step();
		ActionSequence seq = new ActionSequence(a, b);
		seq.Start();
		seq.Terminate();
		Assert.Equal(ActionState.Terminated, a.actionState);
		Assert.Equal(ActionState.Terminated, b.actionState);
		Assert.Throws<Exception>(() => seq.Start());
	}
}
