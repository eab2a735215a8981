/*
 * Each frame, mirrors the injected aiming state onto a marker object: the marker is shown at the
 * aim focus while one exists, and the scroll agent is focused on any aim result.
 */
using DALRARA.SwitchBlade;
using UnityEngine;

public class CameraRenderer : SwitchBladeBehaviour
{
    public ScrollAgent ScrollAgent;

    public GameObject ActiveWhileDragging;
    [SwitchBladeInject]
    private IPlayerIsAiming IsAiming;

    private void Start()
    {
        this.InjectFields();
    }

    private void Update()
    {
        if (ActiveWhileDragging != null)
        {
            // Toggles only when visibility actually has to change.
            if (ActiveWhileDragging.activeSelf != IsAiming.PlayerAimFocus.HasValue)
                ActiveWhileDragging.SetActive(IsAiming.PlayerAimFocus.HasValue);

            if (IsAiming.PlayerAimFocus != null)
                ActiveWhileDragging.transform.position = IsAiming.PlayerAimFocus.Value;

            if (IsAiming.PlayerAimResult != null)
                ScrollAgent.FocusOn(IsAiming.PlayerAimResult.Value);
        }
    }
}
