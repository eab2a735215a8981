using DALRARA.SwitchBlade;

public abstract class TutorialMission : SwitchBladeInitializableBehaviour {

	public enum MissionState {
		NOT_START,
		IN_PROGRESS,
		FINISH
	}

	public MissionState state = MissionState.NOT_START;

	public virtual void StartMission () {
		state = MissionState.IN_PROGRESS;
	}

	public virtual void UpdateMission () {
	}

	public virtual void FinishMission () {
		state = MissionState.FINISH;
	}
}
