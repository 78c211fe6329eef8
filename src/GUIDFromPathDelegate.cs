/// <summary>
/// Creates and returns a unique asset ID from a unique path from the Asset's View.
/// </summary>
public delegate string GUIDFromPathDelegate(string guid);
