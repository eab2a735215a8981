namespace DALRARA.SwitchBlade.Util.Lenses.Implementation
{
}
