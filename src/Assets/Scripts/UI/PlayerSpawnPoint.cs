using UnityEngine;
using DALRARA.SwitchBlade;

/// <summary>
/// A simple class that finds the SpawnPointSelector and displays some visual representations around the SpawnPoint
/// </summary>
public class PlayerSpawnPoint : SwitchBladeInitializableBehaviour
{
    #region Unity Interface
    /// <summary>
    /// Should this checker validate that the spawnpoint is directly on surface of a terrain object
    /// </summary>
    public bool ValidateGrounding;
    [SwitchBladeInject]
    private SpawnPointSelector Selector;


    public bool IsFriendlySpawnPoint = true;

    protected override void Initialized()
    {
        this.InjectFields();
        base.Initialized();
    }

    #endregion
    /// <summary>
    /// Looks up the spawn point structure and gets the valid spawn position since direct access can fail (IE this behavior is disabled in the heirarchy)
    /// </summary>
    public Vector3 SpawnPoint
    {
        get
        {
            // Initialize runs before the read so that Selector, which InjectFields fills in
            // Initialized, is set before it is used.
            Initialize();
            return Selector.SpawnPoint;
        }
    }

    void OnDrawGizmos()
    {
        // The warning is logged on every gizmo redraw for as long as the point stays ungrounded.
        if (ValidateGrounding && !CheckGrounding())
        {
            Debug.LogWarning("Invalid Spawnpoint!");
            Gizmos.color = Color.yellow;
            Gizmos.DrawCube(transform.position, Vector3.one);
        }

        // Blue marks friendly spawn points and red marks enemy ones.
        SpawnPointSelector.DrawGizmos(transform, IsFriendlySpawnPoint? Color.blue : Color.red);
    }

    /// <summary>
    /// This returns true only when an unlimited downward ray first hits a collider carrying
    /// TargetableTerrain. No hit, or any other collider, returns false.
    /// </summary>
    bool CheckGrounding()
    {
        RaycastHit hit;
        if (Physics.Raycast(transform.position, Vector3.down, out hit))
        {
            var target = hit.collider.GetComponent<TargetableTerrain>();
            if (target != null)
            {
                return true;
            }
            return false;
        }

        return false;
    }
}
