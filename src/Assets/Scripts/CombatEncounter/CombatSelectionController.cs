using System;
using System.Collections.Generic;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.Lenses;
using UnityEngine;

// The player's turn: which friendly character is selected, its dashes, basic shots at targets and special moves from the hand, and the end of the turn.
public class CombatSelectionController : SwitchBladeInitializableBehaviour, IGameRoundParticipant, ISlugPowerPrewarmer, ISpecialMoveHUDInfo,
    IPlayerIsAiming, ISelectedPlayer, ISpecialMoveDelegate, ITargetablePlayers, IMinDistanceFromTargetInfo {
    [SwitchBladeInject]
    private CombatState State;
    [SwitchBladeInject]
    private ISwitchBladeObjectFactory<SlugPower, ISlugPowerGenerator> PowerFactory;
    [SwitchBladeInject]
    private ISwitchBladeObjectFactory<BasicShotAndVisGeneratorInfo, ISpecifiedFiringSolutionCalculator> ShotCalculatorFactory;

    private RoundLens TurnLens;
    private PendingSpecialMove PendingMove;
    private Dictionary<SlugPower, ISlugPowerGenerator> Generators = new Dictionary<SlugPower, ISlugPowerGenerator>();
    private LensManager<MutableLens<Func<IShotTarget, float?>>, Func<IShotTarget, float?>> MinDistanceOverrides =
        new LensManager<MutableLens<Func<IShotTarget, float?>>, Func<IShotTarget, float?>>();
    private List<FriendlyCharacter> FriendlyCache = new List<FriendlyCharacter>();
    private List<IShotTarget> TargetCache = new List<IShotTarget>();

    public FriendlyCharacter SelectedPlayer { get; private set; }

    protected override void Initialized() {
        this.InjectFields();

        var lens = State.RegisterRoundParticipant(this);
        if (lens != null) {
            lens.Finish();
        }
    }

    private bool IsPlayerTurn {
        get { return TurnLens != null && !TurnLens.IsFinished; }
    }

    public void BeginRound(RoundLens lens, RoundInfo info) {
        if (!info.IsFriendlyRound) {
            lens.Finish();
            return;
        }

        TurnLens = lens;
        if (SelectedPlayer == null) {
            SelectedPlayer = MostSelectablePlayer;
        }
    }

    public bool CanEndPlayerTurn {
        get { return IsPlayerTurn && !State.AnyInterstitialLensesExist && PendingMove == null; }
    }

    public void EndPlayerTurn() {
        if (CanEndPlayerTurn) {
            TurnLens.Finish();
        }
    }

    // The selected character if it still stands, else the first friendly character with moves or shots left, else the first one.
    public FriendlyCharacter MostSelectablePlayer {
        get {
            if (SelectedPlayer) {
                return SelectedPlayer;
            }

            FriendlyCache.Clear();
            State.ListFriendlyCharacters(FriendlyCache);
            FriendlyCharacter first = null;
            foreach (var c in FriendlyCache) {
                if (!c) {
                    continue;
                }
                var resources = State.StateForCharacter(c).Resources;
                if (resources.RemainingMoves > 0 || resources.RemainingShots > 0) {
                    return c;
                }
                if (first == null) {
                    first = c;
                }
            }
            return first;
        }
    }

    public bool TrySelectCharacter(FriendlyCharacter c) {
        if (c == null || PendingMove != null || State.StateForCharacter(c) == null) {
            return false;
        }

        SelectedPlayer = c;
        return true;
    }

    public IPlayerDragDelegate CreateDragDelegate(FriendlyCharacter player) {
        return new DragDelegate { Parent = this, Player = player };
    }

    public IPlayerHUDInfo CreateHudInfo(FriendlyCharacter player) {
        return new HudInfo { Parent = this, Player = player };
    }

    public IPlayerSelectionDelegate CreateSelectionDelegate(FriendlyCharacter player) {
        return new SelectionDelegate { Parent = this, Player = player };
    }

    public IShotTargetSelectionDelegate CreateTargetDelegate(IShotTarget target) {
        return new TargetDelegate { Parent = this, Target = target };
    }

    private bool CanMove(FriendlyCharacter player) {
        if (!IsPlayerTurn || player != SelectedPlayer || PendingMove != null) {
            return false;
        }
        var resources = State.StateForCharacter(player).Resources;
        return resources.RemainingMoves > 0 && !resources.MovementIsDisabled;
    }

    // A basic shot of the selected character at the target, when it has a shot left and a firing solution exists.
    private void FireBasicShot(IShotTarget target) {
        if (!IsPlayerTurn || SelectedPlayer == null || !IsValidTarget(target)) {
            return;
        }

        var playerState = State.StateForCharacter(SelectedPlayer);
        if (playerState.Resources.RemainingShots <= 0 || playerState.Resources.ShootingIsDisabled) {
            return;
        }

        var calculator = ShotCalculatorFactory.Create(new BasicShotAndVisGeneratorInfo(playerState.Info.BasicShot, new VisGeneratorInfo()));
        var solution = calculator.Calculate(target, SelectedPlayer);
        if (solution != null) {
            playerState.Resources.ModifyShots(-1);
            solution.Execute(new FireInstructions(SelectedPlayer, SelectedPlayer.ShotResultDelegate));
        }
    }

    public bool IsValidTarget(IShotTarget target) {
        TargetCache.Clear();
        State.ListHostileTargets(TargetCache);
        if (!TargetCache.Contains(target)) {
            return false;
        }

        var minDistance = MinDistanceFromTarget(target);
        return minDistance == null || SelectedPlayer == null || target.TargetCollider == null
            || Vector3.Distance(SelectedPlayer.transform.position, target.TargetCollider.transform.position) >= minDistance.Value;
    }

    public float? MinDistanceFromTarget(IShotTarget target) {
        float? result = null;
        foreach (var lens in MinDistanceOverrides.Lenses) {
            var distance = lens.Data(target);
            if (distance != null && (result == null || distance.Value > result.Value)) {
                result = distance;
            }
        }
        return result;
    }

    public ILens OverrideMinDistanceFromTarget(Func<IShotTarget, float?> minDistance) {
        var lens = MinDistanceOverrides.CreateLens();
        lens.SetData(minDistance);
        return lens;
    }

    public void PrewarmSlugPower(SlugPower power) {
        GeneratorFor(power);
    }

    private ISlugPowerGenerator GeneratorFor(SlugPower power) {
        ISlugPowerGenerator generator;
        if (!Generators.TryGetValue(power, out generator)) {
            generator = PowerFactory.Create(power);
            Generators.Add(power, generator);
        }
        return generator;
    }

    // A tutorial's battle UI names the cards its missions disable.
    public bool CanHighlightSpecialMove(SlugPower power) {
        return IsPlayerTurn && SelectedPlayer != null && State.CurrentState != null
            && State.CurrentState.CurrentMana >= power.BaseManaCost
            && (TutorialBattleUI.Instance == null || !TutorialBattleUI.Instance.disableSkillCards.Contains(power.Name));
    }

    public IPendingPointerDragSelection TryHighlightSpecialMove(SlugPower power) {
        if (!CanHighlightSpecialMove(power)) {
            return null;
        }

        if (PendingMove != null) {
            PendingMove.Cancel();
        }

        PendingMove = new PendingSpecialMove {
            Parent = this,
            Power = power,
            Shooter = SelectedPlayer,
            SpawnFrame = Time.frameCount,
            Visualizer = GeneratorFor(power).VisGenerator.SpawnVisualizer(new VisGeneratorInfo())
        };
        return PendingMove;
    }

    public Vector3? PlayerAimFocus {
        get {
            if (PendingMove != null && PendingMove.Visualizer.CurrentVisualization != null
                && PendingMove.Visualizer.CurrentVisualization.WorldTransform != null) {
                return PendingMove.Visualizer.CurrentVisualization.WorldTransform.Value.Position;
            }
            return null;
        }
    }

    public AimResult? PlayerAimResult {
        get {
            if (SelectedPlayer == null) {
                return null;
            }
            var focus = PlayerAimFocus;
            if (focus != null) {
                return new AimResult(focus.Value - SelectedPlayer.transform.position);
            }
            return SelectedPlayer.CurrentDrag;
        }
    }

    // A special move being dragged from the hand: aimed at the pointer, fired on Select when it has a solution and the mana is there.
    private class PendingSpecialMove : IPendingPointerDragSelection {
        public CombatSelectionController Parent;
        public SlugPower Power;
        public FriendlyCharacter Shooter;
        public IVisualizedPointerFiringSolutionCalculator Visualizer;
        public int SpawnFrame;
        private bool Finished;

        // The visualizer resolves its calculator in its Start, which runs after the frame that spawned it.
        public Vector2? ScreenPosition {
            set {
                if (Time.frameCount <= SpawnFrame) {
                    return;
                }
                Visualizer.UpdateVisualization(new PointerFiringSolutionRequest {
                    ScreenPosition = value.HasValue ? (Vector3?)new Vector3(value.Value.x, value.Value.y, 0f) : null,
                    Shooter = Shooter
                });
            }
        }

        public void Cancel() {
            if (Parent.PendingMove == this) {
                Parent.PendingMove = null;
            }
            if (!Finished) {
                Finished = true;
                Visualizer.Finish();
            }
        }

        public void Select() {
            var visualization = Visualizer.CurrentVisualization;
            var team = Parent.State.CurrentState;
            if (Parent.PendingMove == this && visualization != null && visualization.Solution != null
                && team != null && team.SpendMana(Power.BaseManaCost)) {
                var deck = team.Deck as MutableSlugPowerDeck;
                if (deck != null) {
                    var index = deck.CardsInHand.IndexOf(Power);
                    if (index >= 0) {
                        deck.ConsumeCard(index);
                    }
                }
                visualization.Solution.Execute(new FireInstructions(Shooter, Shooter.ShotResultDelegate));
            }
            Cancel();
        }
    }

    private class DragDelegate : IPlayerDragDelegate {
        public CombatSelectionController Parent;
        public FriendlyCharacter Player;

        public void CompletedDrag(Vector3 direction, float power) {
            if (Parent.CanMove(Player)) {
                Parent.State.StateForCharacter(Player).Resources.ModifyMoves(-1);
                Player.Dash(direction, power);
            }
        }
    }

    private class HudInfo : IPlayerHUDInfo {
        public CombatSelectionController Parent;
        public FriendlyCharacter Player;

        public bool PlayerIsExpanded {
            get { return Parent.SelectedPlayer == Player; }
        }

        public bool PlayerCanMove {
            get { return Parent.CanMove(Player); }
        }

        public bool CanSelectPlayer {
            get { return Parent.IsPlayerTurn && Parent.SelectedPlayer != Player && Parent.PendingMove == null; }
        }

        public AimResult? PlayerAim {
            get { return Parent.SelectedPlayer == Player && Parent.PlayerAimFocus != null ? Parent.PlayerAimResult : null; }
        }
    }

    private class SelectionDelegate : IPlayerSelectionDelegate {
        public CombatSelectionController Parent;
        public FriendlyCharacter Player;

        public void SelectPlayer() {
            Parent.TrySelectCharacter(Player);
        }
    }

    private class TargetDelegate : IShotTargetSelectionDelegate {
        public CombatSelectionController Parent;
        public IShotTarget Target;

        public void SelectTarget() {
            Parent.FireBasicShot(Target);
        }
    }
}
