/*
 * Keeps the scroll agent focused on the selected player's position every frame, and once right
 * away when initialized while enabled, so the focus starts on the player. Nothing happens while
 * the player or Agent is null.
 */
using DALRARA.SwitchBlade;
using UnityEngine;

public class CenterOnLastHumanPlayer : SwitchBladeInitializableBehaviour {
    public ScrollAgent Agent;
    [SwitchBladeInject]
    ISelectedPlayer Player;
    // Use this for initialization
    protected override void Initialized() {
        this.InjectFields();
        if(isActiveAndEnabled) {
            InitializedThenEnabled();
        }
    }

    protected override void InitializedThenEnabled() {
        Update();
    }

    // Update is called once per frame
    void Update () {
        if(Player.MostSelectablePlayer != null && Agent != null) {
            Agent.FocusOn(Player.MostSelectablePlayer.transform.position);
        }
	}
}
