public interface IMinDistanceFromTargetInfo {
	float? MinDistanceFromTarget(IShotTarget target);
}
