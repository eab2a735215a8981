/*
 * Lets a UI event end the victory screen: Finish makes sure fields are injected, then calls
 * CombatResolution.FinishVictoryScreen.
 */
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util;
using UnityEngine;
using UnityEngine.UI;

public class FinishVictoryScreen : SwitchBladeInitializableBehaviour
{
    [SwitchBladeInject]
    CombatResolution Resolution;

	protected override void Initialized() {
        this.InjectFields();
	}

    public void Finish() {
        this.Initialize();

        Resolution.FinishVictoryScreen();
    }
}
