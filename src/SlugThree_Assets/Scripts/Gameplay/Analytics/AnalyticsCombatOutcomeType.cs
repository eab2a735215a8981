public enum AnalyticsCombatOutcomeType
{
	encounter_victory,
	encounter_defeat,
	encounter_forfeit
}
