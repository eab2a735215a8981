/*
 * Returns to the previous scene, or loads the cavern when the scene manager cannot go back, first
 * taking a story snapshot if a snapshot condition was injected.
 */
using DALRARA.SwitchBlade;
using UnityEngine;

public class BeginBackwardsProcedure : SwitchBladeInitializableBehaviour {
    [SwitchBladeInject]
    private SlugThreeSceneManager SceneManager;
    [SwitchBladeInjectOptional]
    IWorldGraphSnapshotCondition SnapshotCondition;
    BeginCavernProcedure CavernProcedure;

    /// <summary>
    /// Created in Awake so the fallback procedure already exists when LoadLastScene runs.
    /// </summary>
    void Awake() {
        CavernProcedure = gameObject.AddComponent<BeginCavernProcedure>();
    }

    protected override void Initialized() {
        this.InjectFields();
    }

    public void LoadLastScene() {
        // Injection happens in Initialized, so this must come before SceneManager or
        // SnapshotCondition is used.
        Initialize();

        if (SnapshotCondition != null) {
            SnapshotCondition.TryTakeStorySnapshot();
        }

        if (SceneManager.CanGoBack) {
            SceneManager.GoBack();
        }
        else {
            CavernProcedure.LoadCavern();
        }
    }
}
