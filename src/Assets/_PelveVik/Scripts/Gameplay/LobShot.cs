/*
 * Launches the attached Rigidbody in an arc, turning a shot's curved power into one impulse that
 * pushes flat along the shot direction and straight up.
 */
using UnityEngine;
using DALRARA.SwitchBlade;

[RequireComponent(typeof(Rigidbody))]
public class LobShot : SwitchBladeInitializableBehaviour, IShotGuidance, IPropertySource<IShotGuidance>
{
    public float MaxVerticalVelocity;
    public AnimationCurve Power = AnimationCurve.Linear(0f, 0f, 1f, 1f);
    public float MaxHorizontalVelocity = 5f;

    public IShotGuidance Property {  get { return this; } }

    protected override void Initialized()
    {
        this.InjectFields();
    }

    public void ShootAt(SpawnableShotConfig info)
    {
        Initialize();
        var body = GetComponent<Rigidbody>();
        var power = Power.Evaluate(info.Power);
        // Scaling by mass makes the impulse change velocity by the same amount for any mass: with
        // the default linear curve, Power 0.5 and MaxHorizontalVelocity 5 add 2.5 per unit of
        // direction.
        var targetVelocity = info.Direction
            * (body.mass * power * MaxHorizontalVelocity);

        // Any vertical part of Direction is dropped, so lift comes only from MaxVerticalVelocity.
        targetVelocity.y = 0f;
        var verticalForce = body.mass * new Vector3(0f, MaxVerticalVelocity * power, 0f);
        body.AddForce(targetVelocity + verticalForce, ForceMode.Impulse);
    }

    public bool TryGetProperty(out IShotGuidance result)
    {
        Initialize();
        result = Property;
        return result != null;
    }
}
