namespace DALRARA.SwitchBlade.Util.Extensions
{
}
