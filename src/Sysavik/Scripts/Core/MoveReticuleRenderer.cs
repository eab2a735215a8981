/*
 * Draws a reticule for the player character's movement. While enabled it listens for the
 * character's cruise and destination events, ground-aligns each reported point and fires the
 * matching animator trigger. Only destination events move the target Position. Each LateUpdate
 * eases the positioned transform toward Position and turns the arrow transform toward the last
 * flattened cruise direction.
 */
using UnityEngine;
using UnityEngine.Events;

using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.AnimParameters;

public class MoveReticuleRenderer : SwitchBladeInitializableBehaviour
{
    [SwitchBladeInject] private WorldPlayerCharacter Character;

    [Header("Targets")]
    public Transform PositionWithCharacter;
    public Transform RotateWithCruise;

    [Header("Animation")]
    [LimitAnimParameter(LimitAnimParameterType.Trigger)]
    public AnimParameterSelector OnCruise;

    [LimitAnimParameter(LimitAnimParameterType.Trigger)]
    public AnimParameterSelector OnUpdateDestination;

    public AnimStateHandle HiddenState;

    [Header("Control")]
    public float PositionThreshold = 8.0f;

    [Header("Align to ground")]
    public LayerMask SeekGroundMask;
    public float SeekGroundRadius = 0.5f;
    public float SeekGroundOffset = 0.1f;

    Vector3 Position;
    Vector3 ArrowFacing;
    Vector3 Velocity;

    protected override void Initialized()
    {
        this.InjectFields();

        // Subscribes at once if already active. OnDisable removes the same two handlers, so the
        // two places must stay paired.
        if (isActiveAndEnabled)
        {
            InitializedThenEnabled();
        }
    }

    protected override void InitializedThenEnabled()
    {
        Character.OnCruise += Character_OnCruise;
        Character.OnUpdateDestination += Character_OnUpdateDestination;
    }

    void OnDisable()
    {
        Character.OnCruise -= Character_OnCruise;
        Character.OnUpdateDestination -= Character_OnUpdateDestination;
    }

    void Character_OnCruise(WorldPlayerCharacter.CruiseEvent obj)
    {
        if (enabled)
        {
            // With forceUpdateTargetPosition false, a cruise event leaves Position at the last
            // destination. A large jump or the hidden state only snaps the transform back onto
            // that stored Position.
            UpdatePosition(obj.Location, false, false);

            // Rotate to face arrow
            ArrowFacing = obj.Direction;
            // Zeroing y keeps the arrow level. A purely vertical direction becomes zero length,
            // which LateUpdate skips.
            ArrowFacing.y = 0;

            OnCruise.ApplyTrigger();
            // Clearing the other trigger keeps only one of the two pending at a time.
            OnUpdateDestination.ResetTrigger();
        }
    }

    void Character_OnUpdateDestination(WorldPlayerCharacter.DestinationEvent obj)
    {
        if (enabled)
        {
            UpdatePosition(obj.Location, true, false);

            OnCruise.ResetTrigger();
            OnUpdateDestination.ApplyTrigger();
        }
    }

    void UpdatePosition(Vector3 newWorldPos, bool forceUpdateTargetPosition, bool forceJumpToTargetPosition)
    {
        Vector3 newPos;
        // Always use the target render position
        // Don't automatically update the render transform

        // Potentially move the reticule to the desired position

        if (!AlignToGround.SeekGround(newWorldPos + new Vector3(0.0f, SeekGroundOffset + SeekGroundRadius, 0.0f), SeekGroundRadius, SeekGroundMask, out newPos))
        {
            // No ground found
            newPos = newWorldPos;
        }

        // The transform snaps instead of easing when forced, when the new point is more than
        // PositionThreshold away (a 10-unit jump against the default 8), or while the hidden
        // animator state is selected.
        var updateDisplayPosition = (forceJumpToTargetPosition || (Vector3.Distance(Position, newPos) > PositionThreshold) || HiddenState.IsInSelectedState);
        var updateTargetPosition = (forceUpdateTargetPosition);

        if (updateTargetPosition)
        {
            Position = newPos;
        }

        // Update render transform of this component
        if (updateDisplayPosition && PositionWithCharacter != null)
        {
            // Clearing Velocity stops SmoothDamp from carrying earlier momentum past the snapped
            // position.
            Velocity = Vector3.zero;
            PositionWithCharacter.position = Position;
        }
    }

    void LateUpdate()
    {
        // Float towards
        if (PositionWithCharacter != null)
        {
            // Eases with a 0.05 s smooth time. Velocity persists between frames through the ref
            // argument.
            PositionWithCharacter.position = Vector3.SmoothDamp(PositionWithCharacter.position, Position, ref Velocity, 0.05f);
        }

        // Rotate to face arrow
        if (RotateWithCruise != null && ArrowFacing.sqrMagnitude > 0.0f)
        {
            RotateWithCruise.rotation = Quaternion.LookRotation(ArrowFacing);
        }
    }
}
