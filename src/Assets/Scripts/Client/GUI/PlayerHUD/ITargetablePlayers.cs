public interface ITargetablePlayers {
	bool IsValidTarget(IShotTarget target);
}
