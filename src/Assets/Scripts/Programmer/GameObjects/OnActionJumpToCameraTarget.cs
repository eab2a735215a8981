/*
 * When an action event is dispatched, moves the camera handler straight to the assigned camera
 * target's info.
 */
using UnityEngine;
using DALRARA.SwitchBlade.CameraTools;
using DALRARA.SwitchBlade;

public class OnActionJumpToCameraTarget : MonoBehaviour, IActionResponder {
	[SerializeField] public SlugThreeCameraTarget CameraTarget;
	[SwitchBladeInject] ICameraHandlerSource Handler;
	private bool Initialized = false;

	public void DispatchEvent(ISwitchBladeWrapper provider = null) {
		// Fields are injected once, lazily, on the first dispatch.
		if(!this.Initialized) {
			this.InjectFields();
			this.Initialized = true;
		}

		if(CameraTarget != null && CameraTarget.Property != null && Handler.CameraHandler != null) {
			Handler.CameraHandler.JumpTo(CameraTarget.Property.TargetInfo);
		}
	}
}
