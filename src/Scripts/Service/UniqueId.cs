/*
 * A component that stores a string tagged with UniqueIdentifierAttribute.
 */
using UnityEngine;

public class UniqueIdentifierAttribute : PropertyAttribute { }

public class UniqueId : MonoBehaviour {
	[UniqueIdentifierAttribute]public string uniqueId;
}
