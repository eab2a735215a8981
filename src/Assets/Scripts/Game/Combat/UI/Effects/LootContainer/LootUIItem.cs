/*
 * Spawns a loot UI element. Factory instantiates LootInfo's prefab, adds a LootUIItem to the copy,
 * and parents it under LootInfo.Parent, keeping its local transform values.
 */
using UnityEngine;
using DALRARA.SwitchBlade;

public class LootUIItem : MonoBehaviour {

    public class Factory : ISwitchBladeObjectFactory<LootInfo, LootUIItem>
    {
        public LootUIItem Create(LootInfo lootInfo)
        {
            var lootUIScene = GameObject.Instantiate(lootInfo.LootUIPrefab);
            LootUIItem lootUIItem = lootUIScene.AddComponent<LootUIItem>();
            lootUIItem.transform.SetParent(lootInfo.Parent, false);
            return lootUIItem;
        }
    }

    public struct LootInfo
    {
        public Transform Parent;
        public GameObject LootUIPrefab;

        public LootInfo(Transform parent, GameObject uiPrefab)
        {
            Parent = parent;
            LootUIPrefab = uiPrefab;
        }
    }
}
