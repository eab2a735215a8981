public enum LootAppearance
{
    Bland,
    Fancy
}
