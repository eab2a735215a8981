/*
 * Declares a zone sensor for PhysicsRig objects and a wrapper that adapts any zone handler to a
 * contact-list interface. The wrapper re-raises each zone entry as a new-contact event carrying
 * the contact promise, and passes list requests straight to the handler.
 */
using System;
using DALRARA.SwitchBlade.Util;
using DALRARA.SwitchBlade.Util.Promise;

public class PhysicsRigContactSensor : PhysicsZoneHandler3D<PhysicsRig>
{
}

public class ValidContactListWrapper<T> : IValidContactList<T> where T : class
{
    private PhysicsZoneHandler3D<T> Sensor;

    private Action<T, IPromise> NewContact;

    public event Action<T, IPromise> OnNewContact
    {
        add
        {
            // Adds and removals are serialized under a lock on the wrapper instance.
            lock (this)
            {
                NewContact += value;
            }
        }
        remove
        {
            lock (this)
            {
                NewContact -= value;
            }
        }
    }

    public ValidContactListWrapper(PhysicsZoneHandler3D<T> c)
    {
        Sensor = c;
        Sensor.OnPlayerEnteredZone += Sensor_OnPlayerEnteredZone;
    }

    private void Sensor_OnPlayerEnteredZone(PhysicsZoneHandlerEventInfo<T> info)
    {
        // With no handler attached, entries are ignored.
        if (NewContact != null)
        {
            NewContact(info.Object, info.ContactPromise);
        }
    }

    public void ListValidContacts(System.Collections.Generic.ICollection<T> toPopulate)
    {
        Sensor.ListPlayersTouching(toPopulate);
    }
}
