using System;
using DALRARA.SwitchBlade.Util.Promise;
using UnityEngine;

public interface IPlayerRendererDelegate
{
    event Action<ShotResult> OnFire;
    event Action<DamageResult> OnDamaged;
    event Action<DashConfiguration> OnDash;
    bool IsIdle { get; }
    AimResult? AimingShotDirection { get; }
    AimResult? ChargingDashDirection { get; }
    Vector3 CurrentCharacterVelocity { get; }
    IPromise<PlayerDeathOutcome> FinishedDestructionPromise { get; }
    IPromise BeginDestructionPromise { get; }
}
