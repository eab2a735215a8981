/*
 * Defines the icon view used by the special-move HUD, and the factory that builds it. Create
 * instantiates the prefab named in the info struct and copies the description, sprite source and
 * description dictionary into the new icon. The icon then answers property lookups for each of
 * those three interfaces.
 */
using DALRARA.SwitchBlade;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class SpecialMoveHUDIcon : MonoBehaviour, IPropertySource<IDescriptionSource>, IPropertySource<ISpriteDescriptionSource>, IPropertySource<IDescriptionDictionary>
{
    private IDescriptionDictionary DescDict;
    private ISpriteDescriptionSource Sprite;

    #region IPropertySource implementation
    public IDescriptionSource Property { get; private set; }

    /// <summary>
    /// Each TryGetProperty returns false while its value is null, as on an icon not built through
    /// Factory.
    /// </summary>
    public bool TryGetProperty(out IDescriptionSource result) { result = Property; return result != null; }
    public bool TryGetProperty(out ISpriteDescriptionSource result) { result = Sprite; return result != null; }
    public bool TryGetProperty(out IDescriptionDictionary result) { result = DescDict; return result != null; }
    #endregion IPropertySource implementation

    public class Factory : IFactory<SpecialMoveHUDIconInfo, SpecialMoveHUDIcon>, ISwitchBladeObjectFactory<SpecialMoveHUDIconInfo, SpecialMoveHUDIcon>
    {
        private SimplePrefabFactory PrefabFactory;

        public Factory(SimplePrefabFactory prefabFactory)
        {
            PrefabFactory = prefabFactory;
        }

        public SpecialMoveHUDIcon Create(SpecialMoveHUDIconInfo param)
        {
            var action = PrefabFactory.Instantiate(param.Prefab);
            // Values are assigned after instantiation, so they are still null until Create has set
            // them.
            action.Property = param.Description;
            action.Sprite = param.Sprite;
            action.DescDict = param.DescDict;
            return action;
        }
    }

    public struct SpecialMoveHUDIconInfo
    {
        public SpecialMoveHUDIcon Prefab;
        public IDescriptionSource Description;
        public DescriptionDictionary DescDict;
        public SpriteDescriptionSource Sprite;
    }
}
