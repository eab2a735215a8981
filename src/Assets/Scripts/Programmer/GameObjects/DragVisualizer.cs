/*
 * Draws a line from this object toward a DragHandler's current fling point. The nested Factory
 * loads the visualizer prefab from Resources, instantiates it at the handler's pose and links it
 * to that handler. Each late frame, the line is shown, stretched and rotated toward the drag
 * point, or hidden when there is no valid drag.
 */
using UnityEngine;
using Zenject;
using DALRARA.SwitchBlade;

public class DragVisualizer : MonoBehaviour {
    public class Factory : IFactory<DragHandler, DragVisualizer>, ISwitchBladeObjectFactory<DragHandler, DragVisualizer> {
		SimplePrefabFactory PrefabFactory;
		public Factory(SimplePrefabFactory f) {
			this.PrefabFactory = f;
            }
        public DragVisualizer Create(DragHandler param) {
            var prefab = Resources.Load<DragVisualizer>("ProgrammerPrefabs/DragVisualizer");
            var instance = PrefabFactory.Instantiate(prefab, param.transform.position, param.transform.rotation);
            // Handler is set only here, so visualizers not made by this factory have no handler.
            instance.Handler = param;
            return instance;
        }
    }

    public GameObject Line;

    DragHandler Handler;
    // Update is called once per frame
	void LateUpdate () {
        if(Line != null) {
            DragHandler.DragResult? dr = Handler.CurrentDrag;
            if(dr != null) {
                // The point is moved into local space and flattened onto the local XZ plane. The
                // line's X scale then equals the horizontal distance: a point 3 units along local
                // X gives a scale of 3.
                Vector3 holdPoint = transform.worldToLocalMatrix.MultiplyPoint(Handler.CurrentDrag.Value.DragPoint);
                holdPoint.y = 0;
                Line.SetActive(true);
                Line.transform.localScale = new Vector3(holdPoint.magnitude, 1, 1);
                // The yaw is negated atan2(z, x), which turns the line's +X axis toward the point.
                // A point at local (0,0,1) gives -90 degrees.
                Line.transform.localRotation = Quaternion.Euler(0, -Mathf.Atan2(holdPoint.z, holdPoint.x) * Mathf.Rad2Deg, 0);
            } else {
                Line.SetActive(false);
            }
        }
	}
}
