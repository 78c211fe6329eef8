/// <summary>
/// Damage kinds WHITE and MAGIC, with UNDEF closing the list.
/// </summary>
public enum DamageType
{
	WHITE = 0,
	MAGIC,
	UNDEF
}
