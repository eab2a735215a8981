using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DALRARA.SwitchBlade;


public class OnActionFollowPlayer : MonoBehaviour, IActionResponder {

    [SerializeField]
    Transform ThisWillFollow;
    [SerializeField]
    bool RevertOnExit;

    [SwitchBladeInject]
    WorldPlayerCharacter Player;

    Transform Target;
    bool IsFollowing = false;
    public float RunOffset;
    public float WalkOffset;
    Vector3 TotalOffset = new Vector3();
    Vector3 TargetLastPos = new Vector3();
    Vector3 TargetBearing;
    int LastFrameCount;
    Queue<Vector3> BearingQueue = new Queue<Vector3>();
    public int AverageOverXFrames = 1;
    //Timing for snapping back into position.
    float Timer;
    public float DelayBeforeSnapBack;
    public float SnapBackTime;

    // Use this for initialization
    void Start() {
        this.InjectFields();

        //Initially stop timer.
        Timer = DelayBeforeSnapBack + 1;
    }
    void LateUpdate() {
        if (IsFollowing) {


            ThisWillFollow.gameObject.SetActive(true);
            // The bearing averages recent displacements and is normalized, so the follower leads
            // by RunOffset or WalkOffset units along the direction of travel.
            TargetBearing = GetAverageBearing().normalized;
            //Figure out which offset to use based on the player's move type.
            if (Player.CurrentMoveType != null && Player.CurrentMoveType != WorldPlayerCharacter.MoveType.Walk) {
                TotalOffset = TargetBearing * RunOffset;
                Timer = 0; //Restart timer.
            }
            else if (Player.CurrentMoveType != null && Player.CurrentMoveType == WorldPlayerCharacter.MoveType.Walk) {
                //If the Player character is walking, then we move by the walk offset.
                TotalOffset = TargetBearing * WalkOffset;
                Timer = 0; //Restart timer.
            }
            else {
                //Now this is not moving.
                /*
                    * Now start the timer. When the timer has reached less than the window, update the total offset to stay on the target.
                    */
                //Calculations for timer and offsets.
                Timer += Time.deltaTime;


                if (Timer >= DelayBeforeSnapBack) {
                    //If time has started, we linearly interpolate over time and reset velocity.
                    Vector3 vel = new Vector3(0, 0, 0);
                    //Update w/ velocity.
                    TotalOffset = Vector3.SmoothDamp(TotalOffset, Vector3.zero, ref vel, Time.smoothDeltaTime * SnapBackTime);
                }
                // Cleared while stationary so a new movement is not averaged with old bearings.
                BearingQueue.Clear();
            }

            //Update position. We use total offset to determine the bearing.
            //Totoffset should be directional offset from target.
            ThisWillFollow.position = Target.position + TotalOffset;
            // Stored after use so the next frame's bearing is this frame's displacement.
            TargetLastPos = Target.position;
        }
    }

    private Vector3 GetAverageBearing() {
        // Keeps at most AverageOverXFrames entries by dropping the oldest first. Zero
        // displacements are not queued, so pauses do not dilute the average.
        if (BearingQueue.Count == AverageOverXFrames) {
            BearingQueue.Dequeue();
        }
        Vector3 NewBearing = Target.position - TargetLastPos;
        if (NewBearing != Vector3.zero)
            BearingQueue.Enqueue(NewBearing);

        Vector3 total = Vector3.zero;
        foreach (Vector3 bearing in BearingQueue) {
            total += bearing;
        }

        return total / BearingQueue.Count;
    }
    public void DispatchEvent(ISwitchBladeWrapper provider = null) {
        if (provider != null) {
            Target = provider.Resolve<Collider>().transform;
            IsFollowing = true;
            TargetLastPos = Target.position;
            // Following starts exactly on the target with a fresh last position.
            ThisWillFollow.position = Target.position;
            if (RevertOnExit) {
                // With RevertOnExit, following stops and the follower hides when the action's
                // promise settles, whether it succeeds or fails.
                provider.Resolve<DALRARA.SwitchBlade.Util.Promise.IPromise>                    ().Always(() => {
                        IsFollowing = false;
                        ThisWillFollow.gameObject.SetActive(false);
                    });
            }
        }

    }

    void OnDrawGizmos() {
        //Draw a gizmo similar to the attack detector.
        Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, transform.lossyScale);
        // Needs a BoxCollider on this object to draw.
        Gizmos.DrawWireCube(Vector3.zero, GetComponent<BoxCollider>().size);
    }
}
