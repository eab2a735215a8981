/*
 * Immutable pairing of a shooter target and a shot result delegate, both null unless supplied.
 */
using DALRARA.SwitchBlade.Util.Promise;

public struct FireInstructions
{
    public readonly IShotTarget Shooter;
    public readonly IShotResultDelegate ShotResultDelegate;

    public FireInstructions(IShotTarget shooter = null, IShotResultDelegate shotResultDelegate = null)
    {
        Shooter = shooter;
        ShotResultDelegate = shotResultDelegate;
    }
}
