public interface IPlayerHUDInfo {
	bool PlayerIsExpanded { get; }
	bool PlayerCanMove { get; }
	bool CanSelectPlayer { get; }
	AimResult? PlayerAim { get; }
}
