/*
 * Creates prefab copies or empty objects at a given world position and rotation. When an optional
 * default parent was injected, each new object is reparented under it; otherwise it stays at the
 * scene root.
 */
using DALRARA.SwitchBlade;
using UnityEngine;
using System;

public class SimplePrefabFactory
{
    private Transform Parent;
    public SimplePrefabFactory([SwitchBladeInjectOptional("InstantiateDefaultParent")] Transform parent = null)
    {
        Parent = parent;
    }

    public T Instantiate<T>(T prefab, Vector3 worldPosition = default(Vector3), Quaternion worldRotation = default(Quaternion)) where T : Component
    {
        var instance = (T)UnityEngine.Object.Instantiate((UnityEngine.Object)prefab, worldPosition, worldRotation);
        if (Parent != null)
        {
            // worldPositionStays true keeps the world pose given to Instantiate after reparenting.
            instance.transform.SetParent(Parent, true);
        }
        return instance;
    }

    public GameObject InstantiateGameObject(GameObject prefab, Vector3 worldPosition = default(Vector3), Quaternion worldRotation = default(Quaternion))
    {
        var instance = (GameObject)UnityEngine.Object.Instantiate((UnityEngine.Object)prefab, worldPosition, worldRotation);
        if (Parent != null)
        {
            instance.transform.SetParent(Parent, true);
        }
        return instance;
    }

    public GameObject InstantiateBlankGameObject(string name, Vector3 worldPosition = default(Vector3), Quaternion worldRotation = default(Quaternion))
    {
        var instance = new GameObject(name);
        if (Parent != null)
        {
            instance.transform.SetParent(Parent, true);
        }
        // Position and rotation are set after parenting, as world values, so the parent's
        // transform does not offset them.
        instance.transform.position = worldPosition;
        instance.transform.rotation = worldRotation;
        return instance;
    }
}
