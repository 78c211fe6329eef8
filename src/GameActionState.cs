/// <summary>
/// Game action states by what they mean to the code that issues actions. RECEIVED_SUCCESS is the
/// first state of a stopped action: every ActionState from it upward (Terminated, Finished) means
/// the action is over.
/// </summary>
public static class GameActionState
{
	public const ActionState RECEIVED_SUCCESS = ActionState.Terminated;
}
