/// <summary>
/// Reuses Entity's id, tags and outterEntityId fields, which Entity.Configure copies from it.
/// </summary>
public class EntityConfiguration : Entity
{
	public EntityConfiguration()
	{
	}
}
