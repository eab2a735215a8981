/*
 * Moves or rotates this object over about one second of fixed steps at the start of each combat
 * round. On Start it registers with the combat state as a round participant, passing a deferred
 * that resolves when the object is destroyed, and finishes any lens the registration returns. Each
 * BeginRound finishes its handle at once, counts the round and starts the movement coroutine.
 */
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.Promise;
using System.Collections;
using UnityEngine;
using Zenject;

public class MoveAtRoundBegin : SwitchBladeBehaviour, IGameRoundParticipant {
    [Inject]
    CombatState Controller;
    public MoveMode moveMode;
    public MoveProgression moveProg;
    public Vector3 moveAxis;
    public float moveAmount;
    private Deferred IsDead = new Deferred();
    private int roundNumber;

    private void Start() {
        this.InjectFields();

        var lens = Controller.RegisterRoundParticipant(this, IsDead);
        if (lens != null) {
            lens.Finish();
        }
    }

	// Update is called once per frame
	void Update () {
    }

    public void BeginRound(RoundLens handle, RoundInfo info) {
        // The handle is finished before moving, not when the coroutine ends.
        handle.Finish();
        roundNumber++;
        
        StartCoroutine(Move());
    }

    private void OnDestroy() {
        // Resolves the deferred that was passed in at registration.
        IsDead.Resolve();
    }

    private IEnumerator Move() {
        // The count starts at zero and is raised before this runs, so round 1 gives -1 and round 2
        // gives +1, and PingPong alternates direction.
        int pingpong = roundNumber % 2 != 0 ? -1 : 1;
        // Steps covering one second: with a fixedDeltaTime of 0.02 this is about 50 steps of
        // moveAmount * 0.02 each, about moveAmount units or degrees per round. Other mode and
        // progression values do nothing.
        int iterations = (int)(1.0f/Time.fixedDeltaTime);
        for (int i = 0; i < iterations; i++) {
            if (moveMode == MoveMode.Rotate) {
                if (moveProg == MoveProgression.PingPong) {
                    transform.Rotate(moveAxis, pingpong * moveAmount * Time.fixedDeltaTime, Space.World);
                }
                else if (moveProg == MoveProgression.Constant) {
                    transform.Rotate(moveAxis, moveAmount * Time.fixedDeltaTime, Space.World);
                }
            }
            else if (moveMode == MoveMode.Translate) {
                if (moveProg == MoveProgression.PingPong) {
                    transform.Translate(moveAxis * moveAmount * pingpong * Time.fixedDeltaTime, Space.World);
                }
                else if (moveProg == MoveProgression.Constant) {
                    transform.Translate(moveAxis * moveAmount * Time.fixedDeltaTime, Space.World);
                }
            }

            // Each step waits for the next physics step, matching the fixedDeltaTime scale of the
            // move.
            yield return new WaitForFixedUpdate();
        }
    }
}
