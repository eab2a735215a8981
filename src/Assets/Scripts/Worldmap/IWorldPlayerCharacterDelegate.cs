using UnityEngine;

public interface IWorldPlayerCharacterDelegate
{
	Vector3? RespawnPosition { get; }

	bool AllowHumanMovement { get; }

	void TryUpdateRespawnPosition(Vector3 position);
}
