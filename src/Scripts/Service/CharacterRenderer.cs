/*
 * Drives a world player character's Spine animation and facing from its movement. Start finds the
 * parent WorldPlayerCharacter and subscribes to its cruise and destination events, and OnDestroy
 * unsubscribes. Each frame, Update flips the skeleton toward its motion, or when idle toward the
 * observation target or the last player-driven velocity. It also switches exactly one of the
 * Walking, Running and Idle bools on. Destination events raise walk or cruise UnityEvents and
 * record a time that delays OnStop.
 */
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.AnimParameters;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class CharacterRenderer : MonoBehaviour
{
    [SwitchBladeInjectOptional]
    IObservationTarget ObservationTarget;

    WorldPlayerCharacter Character;

    public SkeletonAnimator Animator;

    [LimitAnimParameter(LimitAnimParameterType.Bool)]
    public AnimParameterSelector Running;

    [LimitAnimParameter(LimitAnimParameterType.Bool)]
    public AnimParameterSelector Walking;

    [LimitAnimParameter(LimitAnimParameterType.Bool)]
    public AnimParameterSelector Idle;

    [LimitAnimParameter(LimitAnimParameterType.Float)]
    public AnimParameterSelector RunSpeed;

    public ParticleSystem SmallDustSplooshEmitter;
    public ParticleSystem DustSplooshEmitter;

    private List<AnimParameterSelector> AllSelectors;

    private Vector3 LastHumanVelocity = Vector3.zero;

    private WorldPlayerCharacter.MoveType? LastMoveType;
    public float MinTimeBeforeStopEvent = 0.2f;
    /// <summary>
    /// Realtime of the last destination or stop event, used to space out OnStop.
    /// </summary>
    private float LastWalkEventRealtime;

    public UnityEvent OnWalk = new UnityEvent();
    public UnityEvent OnSlowCruise = new UnityEvent();
    public UnityEvent OnFastCruise = new UnityEvent();
    public UnityEvent OnStop = new UnityEvent();

    void Start()
    {
        this.InjectFields();

        Character = GetComponentInParent<WorldPlayerCharacter>();

        Character.OnCruise += Character_OnCruise;
        Character.OnUpdateDestination += Character_OnUpdateDestination;

        AllSelectors = new List<AnimParameterSelector>()
        {
            Running,
            Walking,
            Idle
        };
    }
    
    void OnDestroy() {
        // Start may not have run, so there may be nothing to unsubscribe from.
        if (Character == null) {
            return;
        }
        Character.OnCruise -= Character_OnCruise;
        Character.OnUpdateDestination -= Character_OnUpdateDestination;
    }

    void Character_OnCruise(WorldPlayerCharacter.CruiseEvent obj)
    {
        if (this.enabled == false)
        {
            return;
        }

        // Cruise speeds below 2 use the small dust effect. Resetting time after Play restarts an
        // effect that is already playing from its beginning.
        if (obj.CruiseSpeed < 2)
        {
            this.SmallDustSplooshEmitter.Play();
            this.SmallDustSplooshEmitter.time = 0f;
        }
        else
        {
            this.DustSplooshEmitter.Play();
            this.DustSplooshEmitter.time = 0f;
        }
    }

    private void Character_OnUpdateDestination(WorldPlayerCharacter.DestinationEvent obj)
    {
        switch (obj.MoveType) {
            case WorldPlayerCharacter.MoveType.Walk:
                OnWalk.Invoke();
                break;
            case WorldPlayerCharacter.MoveType.SlowCruise:
                OnSlowCruise.Invoke();
                break;
            case WorldPlayerCharacter.MoveType.FastCruise:
                OnFastCruise.Invoke();
                break;
        }

        // Stamping the time here suppresses an OnStop that would follow within
        // MinTimeBeforeStopEvent.
        LastWalkEventRealtime = Time.realtimeSinceStartup;
    }

    void Update() {
        if (Character != null) {
            UpdateAnimationTransform();
            UpdateAnimation();
        }
    }

    void UpdateAnimationTransform()
    {
        // Remembers the player's last velocity so an idle character with no target keeps facing
        // the way the player last moved it.
        if (Character.IsMovementHumanControlled)
        {
            LastHumanVelocity = Character.Velocity;
        }


        if (Animator != null)
        {
            if (Character.CurrentMoveType != null)
            {
                TryFlipByVelocity(Character.Velocity);
            }
            else
            {
                if ((ObservationTarget != null) &&
                       (ObservationTarget.Target != null)
                   )
                {
                    // Facing is left unchanged while the target is inside the character's own
                    // bounds.
                    if (Character.Bounds.Contains(ObservationTarget.Target.Value) == false)
                    {
                        var worldToLocalMatrix = Camera.main.transform.worldToLocalMatrix;

                        var targetToOurLocal = worldToLocalMatrix.MultiplyVector(
                            ObservationTarget.Target.Value - this.transform.position);

                        // Angle of the target direction in camera space. For example, camera-local
                        // (-3, 1) gives about 161.6°, which is within 45° of 180, so the skeleton
                        // flips.
                        var targetToOurDegAngle = Mathf.Atan2(targetToOurLocal.y, targetToOurLocal.x) * Mathf.Rad2Deg;

                        // Targets within 45° of straight up or down match neither branch, so the
                        // current facing is kept.
                        if (Mathf.Abs(Mathf.DeltaAngle(targetToOurDegAngle, 180)) < 45)
                        {
                            Animator.skeleton.flipX = true; 
                        }
                        else if (Mathf.Abs(Mathf.DeltaAngle(targetToOurDegAngle, 0)) < 45)
                        {
                            Animator.skeleton.flipX = false;
                        }
                    }
                }
                else
                {
                    TryFlipByVelocity(LastHumanVelocity);
                }
            } 
        }
    }

    void TryFlipByVelocity(Vector3 v) {
        // Near-zero velocities are ignored so a stopped character keeps its last facing.
        if (v.magnitude > 0.01f) {
            var worldToLocalMatrix = Camera.main.transform.worldToLocalMatrix;
            var velLocal = worldToLocalMatrix.MultiplyVector(v);

            if (velLocal.x < 0)
            {
                Animator.skeleton.flipX = true;
            }
            else
            {
                Animator.skeleton.flipX = false;
            }
        }
    }

    void UpdateAnimation() {
        if (Character.CurrentMoveType != null) {
            switch (Character.CurrentMoveType.Value) {
                case WorldPlayerCharacter.MoveType.Walk:
                    ActivateAnimSelector(Walking);
                    break;

                case WorldPlayerCharacter.MoveType.SlowCruise:
                    ActivateAnimSelector(Running);
                    // Both cruise speeds use the Running bool and differ only in the RunSpeed
                    // float: 0.8 for slow and 1 for fast.
                    RunSpeed.ApplyFloat(0.8f);
                    break;

                case WorldPlayerCharacter.MoveType.FastCruise:
                    ActivateAnimSelector(Running);
                    RunSpeed.ApplyFloat(1f);
                    break;
            }
        }
        else
        {
            ActivateAnimSelector(Idle);

            // Fires only on the frame the character turns idle, because LastMoveType becomes null
            // right after. For example, with the default 0.2, a destination event at t=10.0 and a
            // stop at t=10.1 produce no OnStop at all.
            if (Character.CurrentMoveType != LastMoveType && Time.realtimeSinceStartup - LastWalkEventRealtime >= MinTimeBeforeStopEvent) {
                LastWalkEventRealtime = Time.realtimeSinceStartup;
                OnStop.Invoke();
            }
        }

        LastMoveType = Character.CurrentMoveType;
    }

    void ActivateAnimSelector(AnimParameterSelector s) {
        // Clears every other bool first so only one locomotion state is on. RunSpeed is a float
        // and is not in this list.
        foreach (var v in AllSelectors)
        {
            if (v != s)
            {
                v.ApplyBool(false);
            }
        }

        s.ApplyBool(true);
    }
}
