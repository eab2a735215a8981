public enum Rarity
{
    Common,
    Uncommon,
    Rare
}
