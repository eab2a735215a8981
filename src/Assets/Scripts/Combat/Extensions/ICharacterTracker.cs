using DALRARA.SwitchBlade.Util.Lenses;

public interface ICharacterTracker
{
    int RemainingMoves { get; }
    int RemainingShots { get; }
    int MaxMoves { get; }
    int MaxShots { get; }
    void ModifyMoves(int i);
    void ModifyShots(int i);
    ILens RequestDisableMovementLens();
    ILens RequestDisableShootingLens();
}
