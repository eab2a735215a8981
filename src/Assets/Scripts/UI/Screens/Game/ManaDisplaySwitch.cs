/*
 * On Start, injects the encounter and then shows or hides this object once, based on
 * ShouldDisplayMana.
 */
using UnityEngine;
using DALRARA.SwitchBlade;

public class ManaDisplaySwitch : MonoBehaviour
{
    [SwitchBladeInject]
    private CombatEncounter Encounter;

    private void Start()
    {
        this.InjectFields();

        gameObject.SetActive(Encounter.ShouldDisplayMana);
    }

    void Update()
    {
        
    }
}
