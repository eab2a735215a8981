/*
 * Shows ActiveGameObject only while the injected manager's SelectionFilter is NotIdentified, and
 * hides it otherwise. The check runs every frame, and the manager is injected during
 * initialization.
 */
using UnityEngine;
using DALRARA.SwitchBlade;

public class ActiveIfFilteringNewSlugs : SwitchBladeInitializableBehaviour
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
        if (SelectionToggleManager.SelectionFilter == SelectionToggleManager.Filter.NotIdentified)
        {
            ActiveGameObject.SetActive(true);
        }
        else
        {
            ActiveGameObject.SetActive(false);
        }
    }
}
