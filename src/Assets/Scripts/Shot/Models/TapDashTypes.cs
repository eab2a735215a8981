/*
 * Two mutable value types, each wrapping one AimResult: one for dash configuration and one for the
 * dash result.
 */
using UnityEngine;
using DALRARA.SwitchBlade.Util.Promise;

public struct DashConfiguration
{
    public DashConfiguration(AimResult aim) { AimResult = aim; }

    public AimResult AimResult;
}

public struct DashResult
{
    public DashResult(AimResult aim) { AimResult = aim; }

    public AimResult AimResult;

}
