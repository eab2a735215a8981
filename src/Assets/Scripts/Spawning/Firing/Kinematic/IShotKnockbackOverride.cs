using DALRARA.SwitchBlade;

public interface IShotKnockbackOverride
{
    ShotKnockbackOverrideInfo CalculateInstructions(ISwitchBladeWrapper target);
}
