/*
 * Holds an IPlayerTurnUINodeDataSource on a GameObject. TryGetProperty hands it out and reports
 * false while it is null.
 */
using DALRARA.SwitchBlade;
using UnityEngine;

public class PlayerTurnUINodeDataSource : MonoBehaviour, IPropertySource<IPlayerTurnUINodeDataSource>
{

    public IPlayerTurnUINodeDataSource Property { get; set; }

    public bool TryGetProperty(out IPlayerTurnUINodeDataSource result)
    {
        result = Property;
        return result != null;
    }
}
