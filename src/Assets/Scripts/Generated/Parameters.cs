namespace DALRARA.SwitchBlade.Parameters {
}
