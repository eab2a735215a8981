/*
 * On dispatch, drains the PhysicsRig resolved from the provider. Its character tracker loses
 * movesToDrain moves and shotsToDrain shots. Its HPModule takes either the fixed hitPointsToDrain
 * or a fraction of its remaining hits, chosen by healthDrainMode.
 */
using DALRARA.SwitchBlade;
using UnityEngine;

public class OnActionDrainTarget : SwitchBladeInitializableBehaviour, IActionResponder
{
    public int movesToDrain;
    public int shotsToDrain;
    public HealthDrainMode healthDrainMode;
    public int hitPointsToDrain;

    [Range(0, 1)]
    public float percentageHpToDrain;

    protected override void Initialized()
    {
        this.InjectFields();
    }

    public void DispatchEvent(ISwitchBladeWrapper provider = null)
    {
        var character = provider.Resolve<PhysicsRig>();
        if (character != null)
            DrainCharacter(character);
    }

    private void DrainCharacter(Component col)
    {
        var tracker = col.InjectResolveType<ICharacterTracker>();
        if (tracker != null)
        {
            tracker.ModifyMoves(-movesToDrain);
            tracker.ModifyShots(-shotsToDrain);
        }

        var hp = col.InjectResolveType<HPModule>();
        if (hp != null)
        {
            if (healthDrainMode == HealthDrainMode.Points)
            {
                hp.DoDamage(hitPointsToDrain);
            }
            else if (healthDrainMode == HealthDrainMode.Percentage)
            {
                var pcnt = hp.RemainingHits * (decimal)percentageHpToDrain;
                // Percentage mode leaves at least one hit: if less than one would remain, damage
                // becomes RemainingHits - 1. For example, 10 hits at 0.3 deals 3. At 0.95, 10 -
                // 9.5 truncates to 0, so 9 is dealt.
                pcnt = (int)(hp.RemainingHits - pcnt) < 1 ? hp.RemainingHits - 1: pcnt;
                hp.DoDamage((int)pcnt);
            }
        }
    }

    public enum HealthDrainMode
    {
        Points,
        Percentage
    }
}
