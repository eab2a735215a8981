using UnityEngine;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.Promise;

/// <summary>
/// Uses SwitchBladeBehaviour to fetch the game's CombatState and then returns a RoundLens for the current round to delay advancing to the next round.
/// This lens is canceled when the behavior is disabled or destroyed.
/// </summary>
public class DelayEndOfRound : SwitchBladeInitializableBehaviour
{
    [SwitchBladeInject]
    private CombatState State;
    private RoundLens Lens;

    private int EnabledCounter;

    protected override void Initialized()
    {
        this.InjectFields();

        if (isActiveAndEnabled)
        {
            InitializedThenEnabled();
        }
    }

    protected override void InitializedThenEnabled()
    {
        // The lens may be null. Promise then returns an already resolved promise, so callers don't
        // wait.
        Lens = State.RequestInterstitialLensForCurrentRound();
        if(Lens != null)
        {
           Lens.Promise.DebugObject = "DelayEndOfRound on " + gameObject.name; 
        }
        EnabledCounter++;
    }

    void OnDisable()
    {
        if (Lens != null)
        {
            // Finishing the lens on disable stops this behaviour from holding the round back.
            Lens.Finish();
        }
    }

    public IPromise Promise
    {
        // When there is no lens, each read creates a new resolved Deferred.
        get { return Lens != null ? Lens.Promise : new Deferred().Resolve(); }
    }
}
