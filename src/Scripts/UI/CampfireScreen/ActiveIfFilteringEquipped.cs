/*
 * Shows ActiveGameObject only while the injected manager's SelectionFilter is EquippedOnly, and
 * hides it otherwise. The check runs every frame, and the manager is injected during
 * initialization.
 */
using UnityEngine;
using DALRARA.SwitchBlade;

public class ActiveIfFilteringEquipped : SwitchBladeInitializableBehaviour
{
    [SwitchBladeInject]
    private SelectionToggleManager SelectionToggleManager;

    [SerializeField]
    private GameObject ActiveGameObject;

    protected override void Initialized()
    {
        this.InjectFields();
    }

    void Update()
    {
        if (SelectionToggleManager.SelectionFilter == SelectionToggleManager.Filter.EquippedOnly)
        {
            ActiveGameObject.SetActive(true);
        }
        else
        {
            ActiveGameObject.SetActive(false);
        }
    }
}
