/*
 * An empty type marked obsolete with error set, so any code that references it fails to compile.
 */
using System;
using UnityEngine;

[Obsolete("Deprecated. If you are here for camera overrides, consider using OnActionFollowCollider script instead", true)]
public class OnActionChangeChaseCamera : MonoBehaviour
{ 
}
