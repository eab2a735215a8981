/*
 * On dispatch, adds NumMoves to the character tracker resolved from the provider; a null provider
 * or missing tracker does nothing.
 */
using UnityEngine;
using DALRARA.SwitchBlade;

public class OnActionGiveMoves : MonoBehaviour,IActionResponder {

	public int NumMoves = 1;
	// Use this for initialization
	void Start () {
		this.InjectFields();
	}

	public void DispatchEvent(ISwitchBladeWrapper provider = null) {
		if(provider != null) {
			var charTracker = provider.Resolve<ICharacterTracker>(optional:true);
			if(charTracker != null) {
				charTracker.ModifyMoves(NumMoves);
			}
		}
	}
}
