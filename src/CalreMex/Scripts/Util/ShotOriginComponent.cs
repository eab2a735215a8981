/*
 * Exposes the public Origin field through an explicit IShotOriginProvider implementation.
 */
using UnityEngine;

public class ShotOriginComponent : MonoBehaviour, IShotOriginProvider
{
    public IShotTarget Origin;
    IShotTarget IShotOriginProvider.Origin => Origin;
}
