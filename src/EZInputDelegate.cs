/// <summary>
/// The EZInput delegate. E.g. pointer down etc.
/// </summary>
/// <param name="ptr">
/// Pointer state data.
/// </param>
public delegate void EZInputDelegate(ref POINTER_INFO ptr);
