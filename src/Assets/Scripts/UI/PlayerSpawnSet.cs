/*
 * Gathers every PlayerSpawnCluster under this object into SpawnClusters when it is initialized.
 */
using UnityEngine;
using DALRARA.SwitchBlade;

public class PlayerSpawnSet : SwitchBladeInitializableBehaviour
{
    public PlayerSpawnCluster[] SpawnClusters;

    protected override void Initialized()
    {
        base.Initialized();
        this.InjectFields();
        SpawnClusters = GetComponentsInChildren<PlayerSpawnCluster>();

        // Runs the enabled step at once if initialization happens while the object is already
        // active.
        if (isActiveAndEnabled)
        {
            InitializedThenEnabled();
        }
    }

    protected override void InitializedThenEnabled()
    {
        base.InitializedThenEnabled();
    }
}
