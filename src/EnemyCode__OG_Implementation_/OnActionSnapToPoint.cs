using UnityEngine;
using DALRARA.SwitchBlade;

public class OnActionSnapToPoint : MonoBehaviour,IActionResponder {

	// Call if we get teleported.
	//We grab the IPhysicsActor if possible, and then tell it to jump to a new ground location;

	public void DispatchEvent(ISwitchBladeWrapper provider = null) {
		if(provider != null) {
			var phyactor = provider.Resolve<IPhysicsActor>(optional:true);
			if(phyactor != null) {
				// The actor is moved to ground at this object's position. Providers without an
				// IPhysicsActor are ignored.
				phyactor.JumpToGround(transform.position);
			}
		}
	}
}
