/*
 * A spawned projectile component that carries its firing data and exposes knockback direction,
 * shot origin and the injected Slug as queryable properties. Two nested factories produce it: one
 * instantiates a prefab, the other assembles a trigger-sphere shot on a blank GameObject. Both set
 * velocity, point-blank direction, knockback override, instructions and Slug before calling
 * InitializeChildren. Finished resolves once, when the shot is destroyed in gameplay.
 */
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.Promise;
using UnityEngine;
using Zenject;

public class KinematicSpawnableShot : MonoBehaviour, IPropertySource<IShotKnockbackOverride>, IPropertySource<IShotOriginProvider>, IPropertySource<Slug>
{
    public Rigidbody Body;
    Slug Slug;
    Vector3? PointBlankVelocity;
    IShotKnockbackOverride ShotKnockbackOverride;
    /// <summary>
    /// Pending from Awake until OnGameplayDestroy resolves it.
    /// </summary>
    Deferred IsFinished;
    FireInstructions FireInstructions;

    public IPromise Finished => IsFinished;

    void Awake()
    {
        // Each shot gets a DelayEndOfRound component as soon as it wakes.
        gameObject.AddComponent<DelayEndOfRound>();
        IsFinished = new Deferred();
    }

    void OnGameplayDestroy()
    {
        // The pending check stops a second destroy callback from resolving it again.
        if (IsFinished.IsPending())
        {
            IsFinished.Resolve();
        }
    }

    /// <summary>
    /// Direction reported for knockback, in order: the stored point-blank direction, else the
    /// current travel direction when speed exceeds 0.01 m/s, else zero.
    /// </summary>
    class KnockbackOverride : IShotKnockbackOverride
    {
        public KinematicSpawnableShot Parent;

        public ShotKnockbackOverrideInfo CalculateInstructions(ISwitchBladeWrapper target)
        {
            if (Parent.PointBlankVelocity != null)
            {
                return new ShotKnockbackOverrideInfo
                {
                    ShotDirection = Parent.PointBlankVelocity.Value
                };
            }
            else if (Parent.Body.velocity.magnitude > .01f)
            {
                return new ShotKnockbackOverrideInfo
                {
                    ShotDirection = Parent.Body.velocity.normalized
                };
            }
            else
            {
                return new ShotKnockbackOverrideInfo
                {
                    ShotDirection = Vector3.zero
                };
            }
        }
    }

    public bool TryGetProperty(out IShotKnockbackOverride result)
    {
        result = ShotKnockbackOverride;
        return (result != null);
    }

    /// <summary>
    /// A new provider wrapping the shooter is built on each query; with no shooter the result is
    /// null and false is returned.
    /// </summary>
    public bool TryGetProperty(out IShotOriginProvider result)
    {
        if (FireInstructions.Shooter != null)
        {
            result = new ShotOriginProvider(FireInstructions.Shooter);
        }
        else
        {
            result = null;
        }
        return (result != null);
    }

    public bool TryGetProperty(out Slug result)
    {
        result = Slug;
        return (result != null);
    }

    public class Factory : ISwitchBladeObjectFactory<KinematicSpawnableShotInfo, KinematicSpawnableShot>, IFactory<KinematicSpawnableShotInfo, KinematicSpawnableShot>
    {
        SimplePrefabFactory PrefabFactory;
        Slug Slug;

        public Factory(
            SimplePrefabFactory prefabFactory,
            Slug slug
        )
        {
            PrefabFactory = prefabFactory;
            this.Slug = slug;
        }

        public KinematicSpawnableShot Create(KinematicSpawnableShotInfo param)
        {
            // Rotation faces the launch velocity with world up as the up axis.
            var result = PrefabFactory.Instantiate(
                prefab: param.Prefab,
                worldPosition: param.Position,
                worldRotation: Quaternion.LookRotation(param.Velocity.normalized, Vector3.up)
            );
            result.Body.velocity = param.Velocity;
            result.PointBlankVelocity = param.PointBlankVelocity;
            result.ShotKnockbackOverride = new KnockbackOverride { Parent = result };
            result.FireInstructions = param.Instructions;
            result.Slug = this.Slug;
            // Runs after every field is set, so initialized children see complete shot data.
            result.gameObject.InitializeChildren();

            return result;
        }
    }

    public class CustomKinematicShotFactory : IFactory<CustomizableKinematicShotInfo, KinematicSpawnableShot>, ISwitchBladeObjectFactory<CustomizableKinematicShotInfo, KinematicSpawnableShot>
    {
        SimplePrefabFactory PrefabFactory;
        Slug Slug;

        public CustomKinematicShotFactory(
            SimplePrefabFactory prefabFactory,
            Slug slug
        )
        {
            PrefabFactory = prefabFactory;
            this.Slug = slug;
        }

        public KinematicSpawnableShot Create(CustomizableKinematicShotInfo param)
        {
            // Builds the shot from the parameters alone, with no prefab.
            var shotGameObject = PrefabFactory.InstantiateBlankGameObject("CustomKinematicSpawableShot");
            shotGameObject.transform.position = param.Position;
            shotGameObject.transform.rotation = Quaternion.LookRotation(param.Velocity.normalized, Vector3.up);
            // Placed on the layer named Shot.
            shotGameObject.layer = LayerMask.NameToLayer("Shot");

            var body = shotGameObject.AddComponent<Rigidbody>();
            // Interpolated, continuously collision-checked body with frozen rotation, so physics
            // never turns it from the facing set above.
            body.interpolation = RigidbodyInterpolation.Interpolate;
            body.collisionDetectionMode = CollisionDetectionMode.Continuous;
            body.freezeRotation = true;

            var collider = shotGameObject.AddComponent<SphereCollider>();
            collider.radius = param.ColliderRadius;
            // A trigger collider reports overlaps without a physical collision response.
            collider.isTrigger = true;

            // ExplodeOnContact takes the player-ignore flag and lifetime from the parameters.
            var exploder = shotGameObject.AddComponent<ExplodeOnContact>();
            exploder.IgnorePlayers = param.IgnorePlayers;
            exploder.DestroyAfterSeconds = param.Lifetime;

            shotGameObject.AddComponent<SpawnSlugShotAnimationRig>();
            // Body is assigned by hand because this object has no prefab reference to supply it.
            var customKinematicShot = shotGameObject.AddComponent<KinematicSpawnableShot>();
            customKinematicShot.Body = body;
            customKinematicShot.Body.useGravity = param.UseGravity;
            customKinematicShot.Body.velocity = param.Velocity;
            customKinematicShot.PointBlankVelocity = param.PointBlankVelocity;
            customKinematicShot.ShotKnockbackOverride = new KnockbackOverride { Parent = customKinematicShot };
            customKinematicShot.FireInstructions = param.Instructions;
            customKinematicShot.Slug = this.Slug;
            customKinematicShot.gameObject.InitializeChildren();

            return customKinematicShot;
        }
    }
}
