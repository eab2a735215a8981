/*
 * Short-lived blast zone that delays the end of the round and destroys itself after LingerSeconds.
 * Each collider entering the zone is destroyed if it offers a destruction target. It is also
 * knocked horizontally away from the blast centre, given a fixed upward push, and reported through
 * OnShotHitTarget. The listener subscription waits until Start has injected fields.
 */
using System.Collections;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util;
using UnityEngine;

public class Explosion : MonoBehaviour, IShotHitTargetDispatcher
{
    public float ImpulseOnCollide = 2f;
    [SwitchBladeInject] private PhysicsContactListener3D Listener;
    public float LingerSeconds = 1f;
    public float VerticalImpulseOnCollide = 1f;

    public ShotContactEvent OnShotHitTarget { get; private set; }

    private void Awake()
    {
        gameObject.AddComponent<DelayEndOfRound>();
        // Created in Awake so listeners can subscribe before Start runs.
        OnShotHitTarget = new ShotContactEvent();
    }

    private IEnumerator Start()
    {
        this.InjectFields();

        Listener.OnPlayerEnteredZone += Listener_OnPlayerEnteredZone;

        yield return new WaitForSeconds(LingerSeconds);
        gameObject.GameplayDestroy();
    }

    private void OnDisable()
    {
        Listener.OnPlayerEnteredZone -= Listener_OnPlayerEnteredZone;
    }

    private void Listener_OnPlayerEnteredZone(PhysicsZoneHandlerEventInfo<Collider> info)
    {
        var Player = info.Object;

        IDestructionTarget destructible;
        if (Player.gameObject.TryGetProperty(out destructible))
            if (destructible != null)
                destructible.TryDestroy();

        var targetChar = Player.InjectResolveType<IKnockbackTarget>();
        if (targetChar != null)
        {
            var towardsTarget = targetChar.Position - transform.position;
            // Flattening gives the horizontal push a magnitude of ImpulseOnCollide whatever the
            // height difference. A target directly above the centre normalizes to zero, so it gets
            // only the vertical push.
            towardsTarget.y = 0f;
            var flatKnockback = towardsTarget.normalized*ImpulseOnCollide;
            var verticalKnockback = new Vector3(0f, VerticalImpulseOnCollide, 0f);
            targetChar.ApplyAdjustedImpulse(flatKnockback + verticalKnockback);
        }

        OnShotHitTarget.Invoke(Player);
    }
}
