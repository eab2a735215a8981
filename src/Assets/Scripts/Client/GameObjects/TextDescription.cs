/*
 * Mirrors an injected description string into a Text component. Once initialized and enabled, it
 * writes the current value and subscribes to updates. It unsubscribes on disable.
 */
using DALRARA.SwitchBlade;
using UnityEngine.UI;

public class TextDescription : SwitchBladeInitializableBehaviour {
	[SwitchBladeInject] IDescriptionSource Description;
	public Text Text;

	protected override void Initialized() {
		this.InjectFields();
		// Subscribes immediately only if the object is already active.
		if(isActiveAndEnabled)
			InitializedThenEnabled();
	}
	protected override void InitializedThenEnabled() {
		UpdateDescription(Description.Description);
		Description.OnUpdate += UpdateDescription;
	}
	void OnDisable () {
		// The null check covers a disable that happens before injection has run.
		if(Description != null)
			Description.OnUpdate -= UpdateDescription;
	}
	private void UpdateDescription(string obj)
	{
		if(Text != null && Text.text != obj)
			Text.text = obj;
	}
}
