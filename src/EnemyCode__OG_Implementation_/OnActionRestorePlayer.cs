/*
 * Restores moves, basic shots or all HP depending on restorationMode; each part runs only when its
 * tracker or HP module resolves from the provider.
 */
using UnityEngine;

using DALRARA.SwitchBlade;

public class OnActionRestorePlayer : MonoBehaviour,IActionResponder {


	public RestorationMode restorationMode;

	public void DispatchEvent(ISwitchBladeWrapper provider = null) {
		var character = provider.Resolve<ICharacterTracker>(optional:true);
		if(character != null) {
			if(restorationMode == RestorationMode.AllMoves || restorationMode == RestorationMode.Everything) {
				character.RefreshMoves();
			}
			if(restorationMode == RestorationMode.AllShots || restorationMode == RestorationMode.Everything) {
				character.RefreshBasicShots();
			}
		}

		var hpmodule = provider.Resolve<HPModule>(optional:true);
		if(hpmodule != null) {
			if(restorationMode == RestorationMode.AllHP || restorationMode == RestorationMode.Everything) {
				hpmodule.RestoreAllDamage();
			}
		}
	}
}

/// <summary>
/// Everything passes all three checks in OnActionRestorePlayer; each other value selects one.
/// </summary>
public enum RestorationMode {
	AllMoves,
	AllShots,
	AllHP,
	Everything
}
