using UnityEngine;

/// <summary>
/// Simple implementation of IActorAlignment
/// </summary>
public class AlignmentSource : MonoBehaviour, IActorAlignment
{
    /// <summary>
    /// Simple flag that can be set in the editor
    /// </summary>
    public bool IsOnFriendlyTeam;

    /// <summary>
    /// This always has a value. The nullable interface type lets other implementations report no
    /// team.
    /// </summary>
    bool? IActorAlignment.IsOnFriendlyTeam
    {
        get
        {
            return IsOnFriendlyTeam;
        }
    }
}
