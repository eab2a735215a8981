/*
 * Tracks a hit-point pool that is kept between zero and MaxHits, and resolves a one-time promise
 * the first time damage brings it to zero. Healing afterwards does not reset that promise, so
 * Promise reports the first emptying only.
 */
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.Promise;
using UnityEngine;

public class HPModule
{
    private readonly Deferred Deferred = new Deferred();
    /// <summary>
    /// Without injected info, the pool is one hit, so a single point of damage empties it.
    /// </summary>
    public HPModule([SwitchBladeInjectOptional] IHPModuleInfo info = null)
    {
        if (info != null)
        {
            RemainingHits = info.InitialHitpoints;
            MaxHits = info.InitialHitpoints;
        }
        else
        {
            var one = new decimal(1);
            MaxHits = one;
            RemainingHits = one;
        }
    }

    public IPromise Promise
    {
        get
        {
            return Deferred;
        }
    }

    public decimal RemainingHits
    {
        get;
        private set;
    }

    public decimal MaxHits
    {
        get;
        private set;
    }

    public void DoDamage(decimal damage)
    {
        RemainingHits -= damage;
        if (RemainingHits <= 0)
        {
            RemainingHits = 0;
            // The pending check keeps later damage on an empty pool from resolving the deferred
            // again.
            if (Deferred.State == Deferred.Statuses.Pending)
            {
                Deferred.Resolve();
            }
        }
    }

    public void RestoreDamage(decimal damage)
    {
        RemainingHits += damage;
        // Healing is capped, e.g. 3 of 5 hits restored by 4 ends at 5.
        if (RemainingHits > MaxHits)
        {
            RemainingHits = MaxHits;
        }
    }

}
