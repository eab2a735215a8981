using UnityEngine;

/// <summary>
/// A barrier component that balances on top of a wall.
/// </summary>
public class Wall : MonoBehaviour, IBarrier {
    /// <summary>
    /// Do we destroy on contact?
    /// </summary>
    [SerializeField]
    bool DoDestroyOnContact;

    /// <summary>
    /// Gets a value indicating whether we destroy
    /// on contact with another game object.
    /// </summary>
    public bool DestroyOnContact {
        get {
            return DoDestroyOnContact;
        }
    }

    /// <summary>
    /// Gets the property.
    /// </summary>
    public IBarrier Property {
        get {
            // Returns this component itself, so the wall acts as its own barrier data.
            return this;
        }
    }
}
