using UnityEngine;

namespace DALRARA.SwitchBlade
{
	public interface ISpriteDescriptionSource
	{
		Sprite SpriteDescription { get; }
	}
}
