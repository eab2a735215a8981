/*
 * Wraps an HPModule so each hit is announced with its impulse through OnDamaged before the damage
 * is applied; HPExtensions adds a full heal.
 */
using UnityEngine;
using System;

public class PhysicalHPModule : IPhysicalHPModule
{
    public PhysicalHPModule(HPModule module)
    {
        Module = module;
    }

    public event Action<decimal, Vector3> OnDamaged;

    public HPModule Module
    {
        get;
        private set;
    }

    public void DoDamage(decimal hits, Vector3 impulse)
    {
        // Subscribers run before the pool changes, so they still see the pre-hit RemainingHits.
        if (OnDamaged != null)
        {
            OnDamaged(hits, impulse);
        }
        Module.DoDamage(hits);
    }

}

public static class HPExtensions
{
    public static void RestoreAllDamage(this HPModule module)
    {
        module.RestoreDamage(module.MaxHits - module.RemainingHits);
    }
}
