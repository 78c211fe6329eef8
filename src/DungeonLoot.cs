/// <summary>
/// A pickup lying in the dungeon. Its token carries the loot id as outterEntityId; collecting it
/// credits the run's statistics.
/// </summary>
public class DungeonLoot : Entity
{
    public enum LootType
    {
        SOFT,
        HARD,
        CURRENCY,
        ITEM,
        EPIC_ITEM
    }

    public LootType type;

    /// <summary>
    /// Item ref id, for ITEM and EPIC_ITEM.
    /// </summary>
    public string refId = string.Empty;

    /// <summary>
    /// Currency and amount, for CURRENCY.
    /// </summary>
    public PlayerData.Currency currency;

    /// <summary>
    /// Money amount, for SOFT and HARD.
    /// </summary>
    public int amount;

    /// <summary>
    /// Loot that can be lost disappears when the party leaves it behind; the rest is collected
    /// at the end.
    /// </summary>
    public bool canBeLost;

    /// <summary>
    /// Blinker of the pickup object, bound when the object is spawned.
    /// </summary>
    [System.Xml.Serialization.XmlIgnore]
    public SimpleBlinker blinker;

    public DungeonLoot()
        : base()
    {
        // Loot lives only during a run.
        shouldSerialize = false;
    }
}
