public enum LootType
{
    Slug,
    Consumable
}
