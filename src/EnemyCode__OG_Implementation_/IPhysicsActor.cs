using UnityEngine;

public interface IPhysicsActor {
	void JumpToGround(Vector3 position);
}
