/*
 * Each frame, copies the HUD's player-expanded flag onto the assigned object's active state. It
 * does nothing when the optional HUD info was not injected or no object is set.
 */
using DALRARA.SwitchBlade;
using UnityEngine;
using Zenject;

public class ActivateWhenCharacterExpanded : SwitchBladeBehaviour {
	[InjectOptional] IPlayerHUDInfo Hud;

	[SerializeField] public GameObject ActiveWhenExpanded;
	void Start () {
		this.InjectFields ();
	}

	void Update () {
		if(Hud != null && ActiveWhenExpanded != null) {
			ActiveWhenExpanded.SetActive (Hud.PlayerIsExpanded);
		}
	}
}
