/*
 * Settable actor alignment whose friendly-team flag can also be left unset as null.
 */
using UnityEngine;

public struct MutableActorAlignment : IActorAlignment
{
    public bool? IsOnFriendlyTeam {
        get;
        set;
    }
}
