using System.Collections;
using UnityEngine;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.Promise;
using Zenject;

public class AICharacter : SwitchBladeInitializableBehaviour, IGameRoundParticipant, IShooter, IShotTarget,
	IPropertySource<IActorAlignment>, IPropertySource<SpineCharacter>, IPropertySource<IPhysicalHPModuleInfo>,
	IPropertySource<EnemyClassInfo>, IPropertySource<ICharacterTracker> {
	[SwitchBladeInject]
	private CombatState CombatState;

	private AICharacterInfo Info;
	private AIModule Module;
	private AINavAgentController Nav;
	private Deferred IsDestroyed = new Deferred();

	public EnemyClassInfo EnemyClassInfo { get; private set; }
	public ResourceState ResourceState { get; private set; }
	private PhysicsRig Rig;

	public Collider TargetCollider {
		get { return GetComponent<Collider>(); }
	}

	public Vector3 ShotOrigin {
		get { return transform.position; }
	}

	public float HorizontalOffsetRadius {
		get { return GetComponent<SphereCollider>().radius; }
	}

	public IShotTarget SelfTarget {
		get { return this; }
	}

	private void Awake() {
		gameObject.AddComponent<CombatActor>();
		gameObject.AddComponent<AlignedShotTarget>();
		Nav = gameObject.AddComponent<AINavAgentController>();
		Module = gameObject.AddComponent<AIModule>();
		Rig = GetComponent<PhysicsRig>();
	}

	protected override void Initialized() {
		this.InjectFields();
		Rig.DebugNameOverride = ToString();

		var lens = CombatState.RegisterRoundParticipant(this, IsDestroyed);
		if (lens != null) {
			lens.Finish();
		}
	}

	private void OnGameplayDestroy() {
		if (IsDestroyed.IsPending()) {
			IsDestroyed.Resolve();
			// A tutorial's mission counts the enemies removed from the fight.
			if (!Info.IsFriendly && TutorialMissionTracker.EnemyRemoved != null) {
				TutorialMissionTracker.EnemyRemoved();
			}
		}
	}

	// An AI character acts in the rounds of its own team: it plans and carries out actions until its moves and shots are spent, or its death begins.
	public void BeginRound(RoundLens lens, RoundInfo info) {
		if (info.IsFriendlyRound != Info.IsFriendly) {
			lens.Finish();
			return;
		}

		ResourceState.Refresh();
		IsDestroyed.Always(lens.Finish);
		StartCoroutine(TakeTurn(lens, info));
	}

	private IEnumerator TakeTurn(RoundLens lens, RoundInfo info) {
		var navRequest = Nav.OverrideNavigation();
		while (navRequest.IsPending()) {
			yield return null;
		}
		var nav = navRequest.Result;

		while (this && IsDestroyed.IsPending() && Rig.BegunDeathPromise.IsPending()) {
			var planRequest = Module.ComputePlan(nav, EnemyClassInfo.BasicShotInfoForRound(info), EnemyClassInfo.EvasiveShotInfoForRound(info));
			while (planRequest.IsPending()) {
				yield return null;
			}
			if (!planRequest.IsResolved() || planRequest.Result.Actions.Count == 0) {
				break;
			}

			foreach (var action in planRequest.Result.Actions) {
				yield return StartCoroutine(Execute(action, nav));
			}
		}

		nav.Finish();
		lens.Finish();
	}

	private IEnumerator Execute(object action, AINavAgentController.AINavAgentLens nav) {
		IPromise finished = null;

		if (action is AIModule.Shoot) {
			ResourceState.ModifyShots(-1);
			((AIModule.Shoot)action).Solution.Execute(new FireInstructions(this, Rig));
			yield return null;
			finished = CombatState.RequestPromiseForAllInterstitialLensesFinished();
		} else if (action is AIModule.Move) {
			ResourceState.ModifyMoves(-1);
			finished = nav.NavigateTo(((AIModule.Move)action).Destination);
		} else if (action is AIModule.Fling) {
			ResourceState.ModifyMoves(-1);
			var offset = ((AIModule.Fling)action).Destination - transform.position;
			offset.y = 0f;
			// The projected slide distance grows with the square of the impulse.
			var unitDistance = Rig.ComputeProjectedDistance(offset.normalized);
			if (unitDistance > 0f) {
				Rig.Dash(offset.normalized * Mathf.Sqrt(offset.magnitude / unitDistance));
			}
			yield return new WaitForFixedUpdate();
			while (this && Rig.KinematicsModule.IsPhysicallyActive) {
				yield return null;
			}
		}

		while (finished != null && finished.IsPending()) {
			yield return null;
		}
	}

	public override string ToString() {
		return "AI Character (" + Info.Character.name + ")";
	}

	public bool TryGetProperty(out IActorAlignment result) {
		result = new MutableActorAlignment { IsOnFriendlyTeam = Info.IsFriendly };
		return true;
	}

	public bool TryGetProperty(out SpineCharacter result) {
		result = Info.Character;
		return result != null;
	}

	public bool TryGetProperty(out IPhysicalHPModuleInfo result) {
		result = EnemyClassInfo;
		return result != null;
	}

	public bool TryGetProperty(out EnemyClassInfo result) {
		result = EnemyClassInfo;
		return result != null;
	}

	public bool TryGetProperty(out ICharacterTracker result) {
		result = ResourceState;
		return result != null;
	}

	public class Factory : IFactory<AICharacterInfo, AICharacter>, ISwitchBladeObjectFactory<AICharacterInfo, AICharacter> {
		private readonly SimplePrefabFactory PrefabFactory;
		private readonly AICharacter Character;

		public Factory(SimplePrefabFactory prefabFactory) {
			PrefabFactory = prefabFactory;
			Character = Resources.Load<AICharacter>("ProgrammerPrefabs/AICharacter");
		}

		public AICharacter Create(AICharacterInfo param) {
			var inst = PrefabFactory.Instantiate(Character);
			inst.Info = param;
			inst.EnemyClassInfo = param.Class.GetEnemyClassInfo(param.Tier);
			inst.ResourceState = new ResourceState(inst.EnemyClassInfo);
			inst.transform.localPosition = inst.transform.parent.worldToLocalMatrix.MultiplyPoint(param.SpawnPosition +
				new Vector3(0f, inst.GetComponent<SphereCollider>().radius, 0f));

			inst.gameObject.InitializeChildren();
			return inst;
		}
	}

	public struct AICharacterInfo {
		public EnemyClass Class;
		public SpineCharacter Character;
		public Vector3 SpawnPosition;
		public bool IsFriendly;
		public DifficultyTier Tier;

		public AICharacterInfo(EnemyClass enemyClass, SpineCharacter character, Vector3 spawnPosition, bool isFriendly, DifficultyTier tier) {
			Class = enemyClass;
			Character = character;
			SpawnPosition = spawnPosition;
			IsFriendly = isFriendly;
			Tier = tier;
		}
	}
}
