/*
 * Forwards any pointer click on this UI element to the OnSelected event, ignoring the click data.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class ClickHandler : MonoBehaviour, IPointerClickHandler {
	public UnityEvent OnSelected = new UnityEvent ();

	public void OnPointerClick (PointerEventData eventData)
	{
		OnSelected.Invoke ();
	}
}
