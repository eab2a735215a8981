/*
 * Runs the tutorial as a sequence of missions taken from this object's child order, ticking the
 * current one each LateUpdate according to its state. A mission reporting FINISH makes the manager
 * advance and start the next one at once; after the last one, the current mission becomes null and
 * IsTutorialOver stops further dispatch. Missions compare themselves to CurrentMission to ignore
 * events meant for others.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using DALRARA.SwitchBlade;

public class TutorialManager : SwitchBladeInitializableBehaviour {
	public static TutorialManager Instance;
	
	private int _missionIndex;
	public int MissionIndex {
		get {return _missionIndex;}
	}
	
	private TutorialMission _currentMission;
	public TutorialMission CurrentMission {
		get {return _currentMission;}
	}
	
	private List <TutorialMission> _missions = new List<TutorialMission>();
	
	private bool _isTutorialOver;
	public bool IsTutorialOver {
		get { return _isTutorialOver;}
	}

	protected override void Initialized()
	{
		base.Initialized();

		this.InjectFields();

		// Set up Tutorial Level
		foreach (Transform child in transform) {
			// A child without a TutorialMission adds null to the list, and having no children
			// makes First throw.
			TutorialMission mission = child.GetComponent<TutorialMission>();
			_missions.Add(mission);
		}
		_currentMission = _missions.First();
		
		Instance = this;

		if (isActiveAndEnabled){
			InitializedThenEnabled();
		}
	}

	protected override void InitializedThenEnabled()
	{
		base.InitializedThenEnabled();
	}

	void LateUpdate () {
		if (!_isTutorialOver) {
			switch (_currentMission.state) {
			case TutorialMission.MissionState.NOT_START:
				StartMission();
				break;
			case TutorialMission.MissionState.IN_PROGRESS:
				InProgressMission();
				break;
			case TutorialMission.MissionState.FINISH:
				NextMission();
				break;
			}
		}
	}
	
	void NextMission () {
		_missionIndex++;
		if (_missionIndex < _missions.Count) {
			_currentMission = _missions[_missionIndex];
		} else {
			_currentMission = null;
			_isTutorialOver = true;
		}
		
		if (!_isTutorialOver) { 
			StartMission();
		}
	}
	
	void InProgressMission () {
		_currentMission.UpdateMission();
	}
	
	void StartMission () {
		_currentMission.StartMission();
	}
}
