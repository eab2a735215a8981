/*
 * When the object is destroyed during play, spawns Prefab at its position through the injected
 * factory, keeping only the yaw of its rotation, and initializes the spawned object's children.
 */
using UnityEngine;
using DALRARA.SwitchBlade;

public class InstantiateOnDestroy : MonoBehaviour {

    [SwitchBladeInject]
    SimplePrefabFactory Factory;

    public GameObject Prefab;

    private bool isQuitting = false;


    // Use this for initialization
    void Start() {
        this.InjectFields();
    }

    void Update() {

    }

    void InstantiateAfterEffect() {
        if (Prefab != null) {
            var obj = Factory.InstantiateGameObject(Prefab, transform.position, Quaternion.Euler(0, transform.rotation.eulerAngles.y, 0));
            obj.InitializeChildren();
        }
    }

    /// <summary>
    /// Quitting destroys objects too; this flag stops OnDestroy from spawning during shutdown.
    /// </summary>
    void OnApplicationQuit() {
        isQuitting = true;
    }

    void OnDestroy() {
        if (!isQuitting && !Application.isLoadingLevel && Application.isPlaying)
            InstantiateAfterEffect();
    }
}
