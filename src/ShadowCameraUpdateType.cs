/// <summary>
/// This enum defines possible shadow camera updates.
/// It can be combined accumulatively.
/// </summary>
public enum ShadowCameraUpdateType
{
	None			= 0,
	Move			= 0x1 << 0, 
	Rotate			= 0x1 << 1,
	/// <summary>
	/// MoveAndRotate equals 3, so comparing with == Move misses it; test the bits with &amp;.
	/// </summary>
	MoveAndRotate	= Move | Rotate	
};
