/*
 * Helpers that empty or refill a character tracker's moves and shots by handing a signed
 * difference to its modify methods.
 */
using UnityEngine;

public static class ResourceExtensions
{
    public static void ConsumeAllMoves(this ICharacterTracker t)
    {
        t.ModifyMoves (-t.RemainingMoves);
    }

    public static void ConsumeAllShots(this ICharacterTracker t)
    {
        t.ModifyShots (-t.RemainingShots);
    }

    public static void RefreshMoves(this ICharacterTracker t)
    {
        // The difference to the maximum is passed, so with 1 of 3 moves left this calls
        // ModifyMoves(2).
        t.ModifyMoves (t.MaxMoves - t.RemainingMoves);
    }

    public static void RefreshBasicShots(this ICharacterTracker t)
    {
        t.ModifyShots (t.MaxShots - t.RemainingShots);
    }

    public static void Refresh(this ICharacterTracker t)
    {
        t.RefreshBasicShots ();
        t.RefreshMoves ();
    }

}
