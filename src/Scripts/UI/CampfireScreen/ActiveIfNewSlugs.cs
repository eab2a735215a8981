/*
 * Shows ShowGameObject while the injected PlayerInventory reports at least one unidentified slug,
 * and hides it otherwise; the check runs every frame.
 */
using UnityEngine;
using DALRARA.SwitchBlade;

public class ActiveIfNewSlugs : SwitchBladeInitializableBehaviour
{
    [SwitchBladeInject]
    private PlayerInventory PlayerInventory;

    [SerializeField]
    private GameObject ShowGameObject;

    protected override void Initialized()
    {
        this.InjectFields();
    }

    void Update()
    {
        if (PlayerInventory.NumberOfUnidentifiedSlugs() > 0)
        {
            ShowGameObject.SetActive(true);
        }
        else
        {
            ShowGameObject.SetActive(false);
        }
    }
}
