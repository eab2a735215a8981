/*
 * Gathers every PlayerSpawnPoint under this object into SpawnPoints when it is initialized.
 */
using UnityEngine;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.Promise;

public class PlayerSpawnCluster : SwitchBladeInitializableBehaviour
{
    public PlayerSpawnPoint[] SpawnPoints;
    public bool isFriendly;

    protected override void Initialized()
    {
        base.Initialized();
        this.InjectFields();
        SpawnPoints = GetComponentsInChildren<PlayerSpawnPoint>();

        // Handles initialization that happens while the object is already active by running the
        // enabled step at once.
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
