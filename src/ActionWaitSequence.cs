/*
 * Runs a list of typed actions one after another with the same parameter. Each starts when the
 * previous one reports finished, and the sequence finishes itself after the last; an empty list
 * finishes at once.
 */
using System;
using System.Collections.Generic;

public class ActionWaitSequence<T>: ActionWait<T> {

	private List<ActionWait<T>> cmds;
	private int cmdPtr;

	public ActionWaitSequence(ActorsResolver resolver, List<ActionWait<T>> cmds): base(resolver) {
		this.cmds = cmds;
	}
	public override void Start(T param) {
		base.Start(param);
		if (cmds.Count == 0) {
			Finish();
			return;
		}
		cmds[0].OnFinish += NextCommand;
		cmds[0].Start(_param);
	}
	private void NextCommand(GameAction prev) {
		prev.OnFinish -= NextCommand;
		cmdPtr++;
		if (cmdPtr == cmds.Count) {
			Finish();
		}
		else {
			cmds[cmdPtr].OnFinish += NextCommand;
			cmds[cmdPtr].Start(_param);
		}
	}
}
