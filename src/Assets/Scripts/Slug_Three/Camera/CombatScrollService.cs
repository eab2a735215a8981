/*
 * Moves the combat camera's focus through the scroll agent: SnapTo only refocuses, while ShiftTo
 * also passes ShiftCamera as a callback, which asks the current camera handler to shift to its
 * destination.
 */
using DALRARA.SwitchBlade.CameraTools;
using UnityEngine;

public class CombatScrollService {
    private ScrollAgent Agent;
    private ICameraHandlerSource Handler;

    public CombatScrollService(ScrollAgent agent, ICameraHandlerSource handler) {
        this.Agent = agent;
        this.Handler = handler;
    }

    public void SnapTo(Vector3 pos) {
        Agent.FocusOn(pos);
    }

    public void ShiftTo(Vector3 pos) {
        Agent.FocusOn(pos, ShiftCamera);
    }

    private void ShiftCamera() {
        Handler.CameraHandler.ShiftToDestination();
    }
}
