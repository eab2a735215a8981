/*
 * Keeps Button interactable only while the current filter is not EquippedOnly and at least one
 * slug is equipped.
 */
using DALRARA.SwitchBlade;
using UnityEngine;
using UnityEngine.UI;

public class EnabledWhenCanFilterEquipped : SwitchBladeInitializableBehaviour
{
    [SerializeField]
    private Button Button;

    [SwitchBladeInject]
    private SelectionToggleManager SelectionToggleManager;

    protected override void Initialized()
    {
        this.InjectFields();
    }

    void Update()
    {
        // Unity's object check skips an unassigned or destroyed button.
        if (Button)
        {
            var newValue = (
                (SelectionToggleManager.CurrentFilter != SelectionToggleManager.Filter.EquippedOnly) &&
                (SelectionToggleManager.NumEquippedSlugs > 0));
            // Writes only on change rather than every frame.
            if (Button.interactable != newValue)
            {
                Button.interactable = newValue;
            }
        }
    }

}
