/// <summary>
/// Callback invoked with a single float value named part.
/// </summary>
public delegate void ChangeValueDelegate(float part);
