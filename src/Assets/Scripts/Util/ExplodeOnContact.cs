/*
 * Makes a shot report its contacts. Collisions and triggers share one handler, which can skip
 * combat actors, invokes OnShotHitTarget with the collider, and destroys the object if configured.
 * A barrier's DestroyOnContact can force destruction, and an optional timer explodes the shot with
 * a null collider after DestroyAfterSeconds.
 */
using System.Collections;
using System.Collections.Generic;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.Promise;
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class ShotContactEvent : UnityEvent<Collider> {}

public class ExplodeOnContact : SwitchBladeBehaviour, IShotHitTargetDispatcher
{
    public bool IgnorePlayers;
    public bool DestroyOnExplode = true;
    public float DestroyAfterSeconds = 10;

    public bool RespectTimer = true;

    public ShotContactEvent OnShotHitTarget { get; private set; }

    void Awake()
    {
        // The event is built in Awake, which runs before Start and before any contact callback can
        // invoke it.
        OnShotHitTarget = new ShotContactEvent();
    }

    void Start()
    {
        this.InjectFields();

        if (RespectTimer)
        {
            StartCoroutine(DestroyAfter(DestroyAfterSeconds));
        }
    }

    void OnCollisionEnter(Collision col)
    {
        OnTriggerEnter(col.collider);
    }

    void OnTriggerEnter(Collider other)
    {
        if (IgnorePlayers)
        {
            // Contact with an ignored actor raises no event and causes no destruction.
            var combatActor = other.InjectResolveType<CombatActor>(true);
            if (combatActor != null)
            {
                return;
            }
        }

        var barrier = other.InjectResolveType<IBarrier>(true);
        if (barrier != null)
        {
           Explode(other, barrier.DestroyOnContact);
        }
        else
        {
            Explode(other);
        }
    }

    IEnumerator DestroyAfter(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        // A timeout always destroys the shot, whatever DestroyOnExplode says, and listeners
        // receive null.
        Explode(null, true);
    }

    void Explode(Collider c, bool forceDestroy = false)
    {
        OnShotHitTarget.Invoke(c);
        
        if (forceDestroy || DestroyOnExplode)
        {
            gameObject.GameplayDestroy();
        }
    }
}
