/*
 * Each frame, activates the assigned object when the current round's side matches this actor's
 * team.
 */
using DALRARA.SwitchBlade;
using UnityEngine;

public class ActivateWhenTakingTurn : SwitchBladeBehaviour {
	[SwitchBladeInject] IActorAlignment Alignment;
	[SwitchBladeInject] CombatState State;

	[SerializeField] public GameObject Activate;
	void Start () {
		this.InjectFields ();
	}

	void Update () {
		if(Activate != null) {
			// An actor with no known team leaves the object's active state unchanged.
			if (Alignment.IsOnFriendlyTeam != null) {
				Activate.SetActive(State.RoundInfo.IsFriendlyRound == Alignment.IsOnFriendlyTeam.Value);
			}
		}
	}
}
