/// <summary>
/// The keyboard commit delegate. Go and Submit key controls delegate this method to determine if the current input
/// can be accepted or not.
/// </summary>
/// <param name="control">
/// the control the Commit key was tapped on
/// </param>
public delegate void EZKeyboardCommitDelegate(IKeyFocusable control);
