/*
 * A queue slot that passes any UI drop on it to OnDropped, carrying the dragged GameObject;
 * IconQueue listens there to reorder nodes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class PlayerTurnQueueSlot : MonoBehaviour, IDropHandler {
    [System.Serializable]
    public class PlayerTurnQueueSlotEvent : UnityEvent<GameObject> { }

    public void OnDrop(PointerEventData eventData) {
        OnDropped.Invoke(eventData.pointerDrag);
    }

    public PlayerTurnQueueSlotEvent OnDropped;
}
