using UnityEngine;

namespace DALRARA.SwitchBlade
{
    public class SpriteDescriptionSource : ISpriteDescriptionSource
    {
        public Sprite SpriteDescription { get; set; }
    }
}
