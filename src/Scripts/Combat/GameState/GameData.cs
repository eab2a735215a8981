namespace GameData
{
}
