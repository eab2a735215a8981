/*
 * Each frame, copies the entry under DescriptionKey from an injected description dictionary into a
 * Text component. It writes only when the key exists and the text differs.
 */
using DALRARA.SwitchBlade;
using UnityEngine.UI;

public class TextDictionaryDescription : SwitchBladeInitializableBehaviour {
	[SwitchBladeInject] IDescriptionDictionary Description;
	public string DescriptionKey;
	public Text Text;

	protected override void Initialized() {
		this.InjectFields();
		Update();
	}

	private void Update () {
		if(Description != null && Description.DescDictionary.ContainsKey(DescriptionKey) && Text != null && Text.text != Description.DescDictionary[DescriptionKey]) {
			Text.text = Description.DescDictionary[DescriptionKey];
		}
	}
}
