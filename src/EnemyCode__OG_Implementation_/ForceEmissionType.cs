public enum ForceEmissionType
{
	Force,
	Acceleration
}
