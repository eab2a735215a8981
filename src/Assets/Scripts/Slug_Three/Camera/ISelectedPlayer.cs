public interface ISelectedPlayer {
    FriendlyCharacter MostSelectablePlayer { get; }
}
