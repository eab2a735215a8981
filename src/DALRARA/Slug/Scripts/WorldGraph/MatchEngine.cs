namespace DALRARA.SwitchBlade.MatchEngine
{
}
