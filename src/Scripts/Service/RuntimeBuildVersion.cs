/*
 * Reports the application's version string as the runtime build version.
 */
using DALRARA.SwitchBlade.MarketplaceVersioning;
using UnityEngine;

public class RuntimeBuildVersion : IRuntimeBuildVersion
{
    public string BuildVersionString
    {
        get
        {
            return Application.version;
        }
    }
}
