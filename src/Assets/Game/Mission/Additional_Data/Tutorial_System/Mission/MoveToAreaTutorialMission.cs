/*
 * Tutorial step that activates destination trigger areas, optionally showing and colour-flashing
 * their meshes, and finishes when the tracker raises CollisionFinished while it is current, then
 * hides the areas again.
 */
using UnityEngine;
using System.Collections.Generic;

public class MoveToAreaTutorialMission : TutorialMission {
	
	[Header("Custom")]
	public List <Collider> destAreas = new List<Collider>();
	public bool hasMeshRenderer;
	public bool isRendered;
	
	[Header("Flash")]
	public bool isFlashing;
	public float flashSpeed = 1;
	public Color flashStartColor = Color.white;
	public Color flashEndColor = Color.yellow;
	public float flashLength;
	
	private List <MeshRenderer> _destAreaRenderers = new List<MeshRenderer>();
	
	public override void StartMission () {
		base.StartMission();
		
		foreach (Collider col in destAreas) {
			col.gameObject.SetActive (true);
			
			// Renderers are cached here for the flash in Update, which only runs once this list is
			// non-empty.
			if (hasMeshRenderer) {
				MeshRenderer meshRenderer = col.GetComponent<MeshRenderer>();
				if (!isRendered) {
					meshRenderer.enabled = false;
				} else {
					meshRenderer.enabled = true;
				}
				
				_destAreaRenderers.Add (meshRenderer);
			}
		}
	}
	
	public override void UpdateMission () {
		base.UpdateMission();
	}
	
	public override void FinishMission () {
		// Want to activate only once at a time
		if (TutorialManager.Instance.CurrentMission == this) {
			base.FinishMission();
			foreach (Collider col in destAreas) {
				col.gameObject.SetActive (false);
			}
		}
	}
	
	void Update () {
		if (hasMeshRenderer) {
			if (isFlashing && _destAreaRenderers.Count > 0) {
				foreach (MeshRenderer meshRenderer in _destAreaRenderers) {
					// PingPong moves t between 0 and flashLength, and Lerp clamps t to 0–1, so
					// with flashLength 1 and flashSpeed 1 the colour goes from start to end and
					// back every 2 seconds, while a flashLength above 1 lingers on the end colour.
					meshRenderer.material.SetColor ("_Color",  Color.Lerp(flashStartColor, flashEndColor, Mathf.PingPong (Time.time * flashSpeed, flashLength)));
				}
			}
		}
	}

	void OnEnable () {
		TutorialMissionTracker.CollisionFinished += FinishMission;
	}
	
	void OnDisable () { 
		TutorialMissionTracker.CollisionFinished -= FinishMission;
	}
}
