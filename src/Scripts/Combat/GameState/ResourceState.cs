/*
 * Tracks a character's remaining moves and shots, clamped to the maximums in its resource info. It
 * also holds two lens managers: while any lens from one of them exists, movement or shooting is
 * disabled. Callers take a lens and finish it to lift the block.
 */
using DALRARA.SwitchBlade.Util.Lenses;
using UnityEngine;

public class ResourceState : ICharacterTracker {
    private LensManager<Lens> DisableMovement = new LensManager<Lens>();
    private LensManager<Lens> DisableShooting = new LensManager<Lens>();

    public IResourceInfo Info { get; private set; }
    public int RemainingMoves { get; private set; }
    public int RemainingShots { get; private set; }

    public bool MovementIsDisabled { 
        get { return DisableMovement.AnyLensesExist(); }
    }

    public bool ShootingIsDisabled {
        get { return DisableShooting.AnyLensesExist(); }
    }

    public void ModifyMoves(int i) {
        // When MaxMoves is -1, Clamp returns -1, and the next step then pins RemainingMoves to 1
        // after every call.
        RemainingMoves = Mathf.Clamp(RemainingMoves + i, 0, Info.MaxMoves);

        if(Info.MaxMoves == -1) {
            RemainingMoves = 1;
        }
    }

    public void ModifyShots(int i) {
        RemainingShots = Mathf.Clamp(RemainingShots + i, 0, Info.MaxBasicShots);

        // MaxBasicShots of -1 pins RemainingShots to 1 in the same way.
        if(Info.MaxBasicShots == -1) {
            RemainingShots = 1;
        }
    }

    public ILens RequestDisableShootingLens() {
        return DisableShooting.CreateLens();
    }

    public ILens RequestDisableMovementLens() {
        return DisableMovement.CreateLens();
    }

    public LensManager<Lens> GetDisableShootingLens() {
        return DisableShooting;
    }

    public LensManager<Lens> GetDisableMovementLens() {
        return DisableMovement;
    }

    public int MaxMoves { 
        get {
            return Info.MaxMoves;
        }
    }

    public int MaxShots {
        get {
            return Info.MaxBasicShots;
        }
    }

    public ResourceState(IResourceInfo info) {
        Info = info;
        this.Refresh();
    }
}
