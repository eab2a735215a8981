using DALRARA.SwitchBlade;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// This class informs our target selection object when we are clicked on.
/// </summary>
public class TrySelectTargetOnClick : MonoBehaviour, IPointerClickHandler {
    /// <summary>
    /// Our shot target selection object.
    /// </summary>
    [SwitchBladeInject] IShotTargetSelectionDelegate TargetSelection;

    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start () {
        // Clicks arrive only if the scene has an EventSystem and a raycaster that can hit this
        // object.
        this.InjectFields();
    }

    /// <summary>
    /// Informs our target selection object when we are clicked on.
    /// </summary>
    public void OnPointerClick (PointerEventData eventData) {
        TargetSelection.SelectTarget();
    }
}
