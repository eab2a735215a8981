using DALRARA.SwitchBlade;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Colors a Text label with matchColor whenever its text exactly equals matchText. Otherwise it
/// restores the color the label had at initialization.
/// </summary>
public class TextColoring : SwitchBladeInitializableBehaviour {
	public string matchText = "0";
	public Color matchColor = Color.red;
	public Text textLabel;

	private Color _originalColor;

	protected override void Initialized() {
		this.InjectFields();
		if (textLabel) {
			// The original color is captured only here, so later edits to the label color are
			// overwritten.
			_originalColor = textLabel.color;
		}
	}

	void LateUpdate()
	{
		if (textLabel) {
			if (textLabel.text.Equals(matchText)) {
				textLabel.color = matchColor;
			} else {
				textLabel.color = _originalColor;
			}
		}
	}
}
