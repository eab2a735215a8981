/*
 * Tracks the friendly side's maximum and current mana. A two-value ValueDescription formats them
 * as text. When its Update reports a change, the child ManaSwitch objects are re-shown and toggled
 * to match.
 */
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util;
using UnityEngine;
using Zenject;

public class DescribeMana : SwitchBladeInitializableBehaviour, IPropertySource<IDescriptionSource> {
	[SwitchBladeInject] CombatState State;
    [SerializeField] public ManaSwitch[] manaList;

    ValueDescription<int, int> Describer;
    
    protected override void Initialized () {
		this.InjectFields ();

        // Replaces any serialized list with the ManaSwitch components found under this object, so
        // the inspector value does not survive initialization.
        manaList = GetComponentsInChildren<ManaSwitch>();

        Describer = new ValueDescription<int, int>(State.FriendlyState.MaxMana, State.FriendlyState.CurrentMana, FormatString);
        UpdateManaListDisplay();
    }

	private void Update () {
        // The switches are refreshed only on frames where Update reports that either value
        // changed.
        if(Describer.Update (State.FriendlyState.MaxMana, State.FriendlyState.CurrentMana)) {
            UpdateManaListDisplay();
        };
	}

    void UpdateManaListDisplay() {
        for(int i = 0; i < manaList.Length; i++) {
            // Slots are shown up to the larger of max and current mana, so mana above the maximum
            // still appears. For example, max 3 and current 5 shows slots 0 to 4.
            manaList[i].gameObject.SetActive(i < Mathf.Max(State.FriendlyState.MaxMana, State.FriendlyState.CurrentMana));
            if(i < State.FriendlyState.MaxMana || i < State.FriendlyState.CurrentMana) {
                // A shown slot is filled when its index is below current mana. With max 5 and
                // current 2, slots 0 and 1 are filled and slots 2 to 4 are empty.
                manaList[i].SwitchMana(i < State.FriendlyState.CurrentMana);
            }
        }
    }
    string FormatString(int max, int cur) {
        // Single-digit values are padded with a space on their outer side, after max and before
        // current. So current 3 of max 12 gives " 3/12", and 2 of 5 gives " 2/5 ".
        var maxStr = max >= 10 ? max.ToString() : max.ToString() + " ";
        var curStr = cur >= 10 ? cur.ToString() : " " + cur.ToString();
        return string.Format("{0}/{1}", curStr, maxStr);
    }

    public bool TryGetProperty (out IDescriptionSource result) {
        result = Property;
        if(result != null) { return true; } return false;
    }
    public IDescriptionSource Property { get { Initialize(); return Describer; } }
}
