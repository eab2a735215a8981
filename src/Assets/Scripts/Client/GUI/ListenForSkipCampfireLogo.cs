/*
 * On initialization, checks whether a pending campfire scene asks to hide its logo. When that
 * result equals ShouldSkipLogo, a null event is dispatched to every injected action responder.
 */
using System.Collections.Generic;
using DALRARA.SwitchBlade;
using MEC;
using UnityEngine.SceneManagement;

public class ListenForSkipCampfireLogo : SwitchBladeInitializableBehaviour {
	[SwitchBladeInjectOptional] private PendingCampfire PendingFire;
	[SwitchBladeInject] List<IActionResponder> Responders;
	public bool ShouldSkipLogo = true;

    protected override void Initialized() {
        this.InjectFields ();
		PendingCampfireInfo data;
		// With no pending campfire, or no peekable scene data, skipLogo is false, so responders
		// fire only when ShouldSkipLogo is false.
		var skipLogo = PendingFire != null && PendingFire.TryPeekPendingSceneData(out data) && !data.ShowLogoOnStartup;
		if(ShouldSkipLogo == skipLogo) {
			foreach(var resp in Responders) {
				resp.DispatchEvent (null);
			}
		}
        
    }
}
