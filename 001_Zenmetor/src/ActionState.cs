using UnityEngine;

/// <summary>
/// Numbering starts at 1, so default(ActionState) matches no named state.
/// </summary>
public enum ActionState
{
	Created = 1,
	Started = 2,
	Finished = 3,
	Terminated = 4
}
