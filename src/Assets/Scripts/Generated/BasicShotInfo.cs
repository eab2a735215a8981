using UnityEngine;

/// <summary>
/// Container class for the basic shot information.
/// </summary>
[CreateAssetMenu(menuName="Slug Three/Basic Shot Info")]
public class BasicShotInfo : ScriptableObject {
    // The slug to associate with this basic shot.
    public Slug Slug;
}
