// Stand-in for the Unity engine: UnityEngine.EventSystems (handler interfaces and event data; no input module sends events).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour { }

	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; private set; }

		void OnEnable() { current = this; }
		void OnDisable() { if (current == this) current = null; }
	}

	public struct RaycastResult
	{
		public GameObject gameObject;
		public BaseRaycaster module;
		public float distance;
		public Vector3 worldPosition;
		public Vector3 worldNormal;
		public int index;
		public int sortingLayer;
		public int sortingOrder;
	}

	public class PointerEventData
	{
		public Vector2 position;
		public GameObject pointerDrag;
		public RaycastResult pointerCurrentRaycast;
		public bool useDragThreshold = true;

		public PointerEventData(EventSystem eventSystem) { }
	}

	public abstract class BaseRaycaster : UIBehaviour
	{
		public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
	}

	public class PhysicsRaycaster : BaseRaycaster
	{
		protected PhysicsRaycaster() { }

		public virtual Camera eventCamera { get { return GetComponent<Camera>(); } }
		public int finalEventMask { get { return -1; } }

		public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) { }
	}

	public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IInitializePotentialDragHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
	public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
	public interface IDropHandler { void OnDrop(PointerEventData eventData); }
}
