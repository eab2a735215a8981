/*
 * Exposes a PhysicsRigContactSensor as a PhysicsRig contact list. Each player entering the zone is
 * passed on with the sensor's own contact promise, and listing contacts is left to the sensor's
 * touching players.
 */
using System;
using DALRARA.SwitchBlade.Util;
using DALRARA.SwitchBlade.Util.Promise;
using System.Collections.Generic;

/// <summary>
/// Target designator physics rig fallback.
/// </summary>
public class TargetDesignatorPhysicsRigFallback : IValidContactList<PhysicsRig>
{
    private PhysicsRigContactSensor Sensor;
	public event Action<PhysicsRig, IPromise> OnNewContact;

    public TargetDesignatorPhysicsRigFallback(PhysicsRigContactSensor c)
    {
        Sensor = c;
        Sensor.OnPlayerEnteredZone += Sensor_OnPlayerEnteredZone;
    }

	void Sensor_OnPlayerEnteredZone (PhysicsZoneHandlerEventInfo<PhysicsRig> info)
	{
		if (OnNewContact != null)
		{
			OnNewContact(info.Object, info.ContactPromise);
		}
	}

	public void ListValidContacts (ICollection<PhysicsRig> toPopulate)
	{
		Sensor.ListPlayersTouching(toPopulate);
	}
}
