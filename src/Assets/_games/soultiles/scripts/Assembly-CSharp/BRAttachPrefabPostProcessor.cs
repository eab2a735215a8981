/*
 * Spawns the configured Prefab on a shot when it is post-processed, using the injected
 * SimplePrefabFactory at the shot's position and rotation. It then parents the new object to the
 * shot so it moves with it. With no Prefab set, nothing is spawned.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Serialization;
using UnityEngine.Video;
using Zenject;
using DALRARA.SwitchBlade;

using Random = UnityEngine.Random;

public class BRAttachPrefabPostProcessor : SwitchBladeInitializableBehaviour, IBasicRecipeShotPostProcessor
{
    public GameObject Prefab;

    [SwitchBladeInject]
    private SimplePrefabFactory Factory;

    protected override void Initialized()
    {
        this.InjectFields(); 
    }

    public void PostProcess(KinematicSpawnableShot shot)
    {
        if (Prefab != null)
        {
            var result = Factory.InstantiateGameObject(Prefab, shot.transform.position, shot.transform.rotation);
            // Parenting happens after spawning at the shot's pose, so the object starts there and
            // then follows the shot; its children are initialized only once it is attached.
            result.transform.SetParent(shot.transform);
            result.InitializeChildren();
        }
    }

}
