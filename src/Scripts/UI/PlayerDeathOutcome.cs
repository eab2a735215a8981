public enum PlayerDeathOutcome
{
}
