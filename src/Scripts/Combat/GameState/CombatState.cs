/*
 * Runs turn-based combat. When it initializes, it builds the friendly team's deck and mana state,
 * picks spawn points and spawns both teams through the injected factories. Rounds alternate
 * between the friendly side and the AI, and each round is a Deferred. Participants and
 * interstitial actions get a RoundLens that is tied to that round. Update polls TryEndTurn, which
 * starts the next round once no round lens is left and the sequence controller's promise is no
 * longer pending. Target providers stay registered until the Deferred they get back settles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.Promise;
using DALRARA.SwitchBlade.Util.Lenses;
using UnityEngine;
using System.Linq;
using DALRARA.SwitchBlade.Util;
using GameData;
using Object = UnityEngine.Object;


public class CombatState : SwitchBladeInitializableBehaviour, ICurrentTeamStateSource
{
    public enum RoundType
    {
        Player,
        Ai
    }

    /// <summary>
    /// Wraps each registration in its own object, so Remove and Contains in BeginNextRound match by
    /// that wrapper's reference. The same participant registered twice gets two entries, each
    /// removed on its own.
    /// </summary>
    class RoundParticipantInfo
    {
        public IGameRoundParticipant Participant;
    }

	/// <summary>
	/// Null until the first round begins; BeginNextRound then sets it from Time.unscaledTime.
	/// </summary>
	public float? CombatStartTimestamp
	{
		get;
		private set;
	}

    public bool AreFriendliesPresent
    {
        get { return TargetProviders.Any(x => true == x.Alignment.IsOnFriendlyTeam); }
    }

    public bool AreEnemiesPresent
    {
        get {return TargetProviders.Any(x => x.Alignment.IsOnFriendlyTeam == false);}
    }

    public TeamState FriendlyState
    {
        // Calls Initialize() before returning, so a read that comes ahead of combat start still
        // finds the state built in Initialized.
        get {
            Initialize();
            return FriendlyTeamState;
        }
    }

	/// <summary>
	/// Null before the first round. Resolving it finishes every lens created for that round,
	/// because TryCreateLensForCurrentRound hooks lens.Finish onto it.
	/// </summary>
	private Deferred CurrentRound;
    private TeamState FriendlyTeamState;

	private HashSet<IAlignedShotTargetProvider> TargetProviders = new HashSet<IAlignedShotTargetProvider>();
    private List<RoundParticipantInfo> Participants = new List<RoundParticipantInfo>();
    /// <summary>
    /// Scratch list used only inside BeginNextRound and cleared at its end.
    /// </summary>
    private List<RoundParticipantInfo> ParticipantsCache = new List<RoundParticipantInfo>();
    /// <summary>
    /// Starts true and is not toggled on the first BeginNextRound, so round one is friendly.
    /// </summary>
    private bool IsFriendlyRound = true;
    private SequenceController CurrentSequenceController;
    /// <summary>
    /// Zero means combat has not begun. It rises on the first round and each time play returns to
    /// the friendly side, so a friendly round and the AI round after it share one number: friendly
    /// 1, AI 1, friendly 2.
    /// </summary>
    private int TurnNumber;
    /// <summary>
    /// Every lens handed out for the current round; TryEndTurn waits until none remain.
    /// </summary>
    private LensManager<RoundLens> RoundParticipantLenses = new LensManager<RoundLens>();

    [SwitchBladeInjectOptional]
    private ISlugPowerPrewarmer SlugPowerPrewarmer;
    [SwitchBladeInject]
    private CombatEncounter Encounter;
    [SwitchBladeInject]
	private List<PlayerSpawnPoint> AllSpawnPoints;
    [SwitchBladeInject]
    private List<PlayerSpawnSet> AllSpawnSets;
	[SwitchBladeInject]
	private ITeamInfoSource TeamInfos;
	[SwitchBladeInject]
	private ISwitchBladeObjectFactory<FriendlyCharacter.FriendlyCharacterInfo, FriendlyCharacter> HumanFactory;
	[SwitchBladeInject]
	private ISwitchBladeObjectFactory<AICharacter.AICharacterInfo, AICharacter> AIFactory;
    [SwitchBladeInject]
    private CombatConstants Constants;
    [SwitchBladeInject]
    private IDestroying Destroying;

    private List<PlayerState> AllPlayerStates = new List<PlayerState>();
    private Dictionary<FriendlyCharacter, PlayerState> PlayerStateMaps = new Dictionary<FriendlyCharacter, PlayerState>();

    private List<PlayerSpawnPoint> FriendlySpawnPoints;
    private List<PlayerSpawnPoint> EnemySpawnPoints;

    protected override void Initialized() {
        this.InjectFields();
        CurrentSequenceController = new SequenceController(Destroying);

        // Passed on as the deck's drawUpFromDiscardPile flag.
        var shufflePile = Encounter.DrawFromDiscardPile;

        var deck = new MutableSlugPowerDeck(Constants.CardsPerHand, shufflePile);
        deck.ResetDeck(TeamInfos.FriendlyPowers);
        // The TeamState constructor refreshes at once, so the first hand is drawn here.
        FriendlyTeamState = new TeamState(TeamInfos.ManaConfig, deck);
        
        if(SlugPowerPrewarmer != null) {
            foreach(var power in TeamInfos.FriendlyPowers.SlugPowers) {
                SlugPowerPrewarmer.PrewarmSlugPower(power);
            }
        }

        // Picks a random spawn set, then one random friendly cluster and one random enemy cluster
        // from it. The chosen set therefore needs at least one cluster of each kind to index into.
        if ( AllSpawnSets.Count() > 0 ) {
            // The integer Random.Range excludes its maximum, so the index lies in [0, Count).
            var allSpawnCombos = AllSpawnSets[ UnityEngine.Random.Range( 0, AllSpawnSets.Count ) ];
            var clusters = allSpawnCombos.SpawnClusters.ToList();

            var friendlySpawnCluster = clusters.Where( c => c.isFriendly ).ToArray();
            var randomFriendlyClusterIndex = UnityEngine.Random.Range( 0, friendlySpawnCluster.Length );
            var friendlyCluster = friendlySpawnCluster[ randomFriendlyClusterIndex ];

            FriendlySpawnPoints = friendlyCluster.SpawnPoints.ToList();

            var enemySpawnCluster = clusters.Where( c => c.isFriendly == false ).ToArray();
            var randomEnemyClusterIndex = UnityEngine.Random.Range( 0, enemySpawnCluster.Length );
            var enemyCluster = enemySpawnCluster[ randomEnemyClusterIndex ];

            EnemySpawnPoints = enemyCluster.SpawnPoints.ToList();

            SpawnFriendlyTeam( TeamInfos.FriendlySlingers, FriendlySpawnPoints );
            SpawnEnemyTeam( TeamInfos.EnemySlingers, EnemySpawnPoints );
        }
        else {
            // With no spawn sets, every spawn point is used, split by IsFriendlySpawnPoint.
            SpawnFriendlyTeam(TeamInfos.FriendlySlingers,AllSpawnPoints.Where(o => o.IsFriendlySpawnPoint));
            SpawnEnemyTeam(TeamInfos.EnemySlingers, AllSpawnPoints.Where(o=>!o.IsFriendlySpawnPoint));
        }
    }

	void Update ()
	{
        // Polls once per frame; the round only advances from here.
        TryEndTurn();
	}

    public void TryBeginCombat() {
        Initialize();
        // Only starts combat while TurnNumber is 0, so calls after the first round has begun do
        // nothing.
        if(TurnNumber == 0) {
            BeginNextRound();
        }
    }

    private void SpawnFriendlyTeam(FriendlyTeam t, IEnumerable<PlayerSpawnPoint> spawns) {
        // Humans take the first shuffled points and friendly AI fill whatever is left. With 4
        // points, 3 humans and 2 AI, the humans take points 0–2, Max(0, 4-3)=1 AI takes point 3,
        // and the second AI is not spawned.
        PlayerSpawnPoint[] pointsRand = spawns.Shuffle().ToArray();
        var spawnFriendlies = t.HumanCharacters.Take(spawns.Count()).Select((o,index) => new SpawnAssignment<PlayerSpawnPoint,CombatCharacter>(pointsRand[index], o));
        var spawnEnemies = t.AICharacters.Take(Mathf.Max(0, spawns.Count() - spawnFriendlies.Count())).Select((o, index) => new SpawnAssignment<PlayerSpawnPoint, EnemyCharacter>(pointsRand[index + spawnFriendlies.Count()], o));

        foreach (var ai in spawnEnemies) {
            // Friendly AI are created with the alignment flag true and get no PlayerState.
            AIFactory.Create(new AICharacter.AICharacterInfo(ai.character.Class,ai.character.Character,ai.spawnPoint.SpawnPoint, true, Encounter.Tier));
        }
        foreach( var friendly in spawnFriendlies) {
            // Each human's PlayerState is recorded in AllPlayerStates before the factory creates
            // the character.
            var state = CreateCharacterState( new SpawnInfo( friendly.character.Character, friendly.character.Class ) );
            HumanFactory.Create(new FriendlyCharacter.FriendlyCharacterInfo(this, state, friendly.spawnPoint.SpawnPoint));
        }
    }

	private void SpawnEnemyTeam(EnemyTeam t, IEnumerable<PlayerSpawnPoint> spawns)
	{
        // A null enemy team spawns nothing; enemies beyond the number of spawn points are dropped.
        if(t != null) {
            var pointsRand = spawns.Shuffle().ToArray();
            var spawnEnemies = t.AICharacters.Take( spawns.Count() ).Select( ( o, index ) => new SpawnAssignment<PlayerSpawnPoint, EnemyCharacter>( pointsRand[ index ], o ) );

            foreach( var ai in spawnEnemies ) {
                AIFactory.Create( new AICharacter.AICharacterInfo(ai.character.Class,ai.character.Character,ai.spawnPoint.SpawnPoint, false, Encounter.Tier) );
            }
        }
	}

    public PlayerState CreateCharacterState(SpawnInfo info) {
        var state = new PlayerState( info);
        // States are only ever added here, never removed.
        AllPlayerStates.Add( state );
        return state;
    }

    public void RegisterFriendlyCharacter(FriendlyCharacter c, PlayerState state) {
        // A second registration for the same character replaces its earlier state.
        if(PlayerStateMaps.ContainsKey(c)) {
            PlayerStateMaps.Remove(c);
        }

        PlayerStateMaps.Add(c,state);
    }

    public bool AnyInterstitialLensesExist
    {
        get {
            return CurrentSequenceController.CurrentSequencePromise.IsPending();
        }
    }

    public void ListFriendlyCharacters( ICollection<FriendlyCharacter> toPopulate ) 
    {
        Initialize();
        // Output follows AllPlayerStates creation order. For each state it takes the first mapped
        // character; states with no mapped character, or whose key compares as null, are skipped.
        foreach(var state in AllPlayerStates) {
            foreach(var character in PlayerStateMaps) {
                if(character.Key != null && character.Value == state) {
                    toPopulate.Add(character.Key);
                    break;
                }
            }
        }
    }

    public void ListEnemyTargets(ICollection<IShotTarget> toPopulate) {
        Initialize();
	    foreach (var entity in TargetProviders)
	    {
			if (entity.Alignment.IsOnFriendlyTeam == false)
			{
				toPopulate.Add(entity.Target);
			}
	    }
	}

	public void ListTargets(ICollection<IShotTarget> toPopulate) {
        Initialize();
        foreach (var entity in TargetProviders)
        {
            toPopulate.Add(entity.Target);
        }
	}

	/// <summary>
	/// Hostility depends on whose round it is: friendly rounds list non-friendly targets, and AI
	/// rounds list friendly ones.
	/// </summary>
	public void ListHostileTargets(ICollection<IShotTarget> toPopulate) {
        Initialize();
        foreach (var entity in TargetProviders)
        {
            if (entity.Alignment.IsOnFriendlyTeam != IsFriendlyRound)
            {
                toPopulate.Add(entity.Target);
            }
        }
	}

    public PlayerState StateForCharacter(FriendlyCharacter c) {
        PlayerState toReturn;
        // Yields null for a character that was never registered.
        PlayerStateMaps.TryGetValue(c, out toReturn);
        return toReturn;
    }

    public TeamState CurrentState
    {
        get {
            // Null during AI rounds.
            return IsFriendlyRound ? FriendlyState : null;
        }
    }

    public Deferred RegisterShotTargetProvider(IAlignedShotTargetProvider p) {
        // Add returns false for a provider already present; the call then returns null and the
        // existing registration is left unchanged.
        if( TargetProviders.Add(p)) {
            var deferred = new Deferred();
            // Settling the returned Deferred, either way, unregisters the provider.
            deferred.Always(() => TargetProviders.Remove(p));
            return deferred;
        }
        return null;
    }

	public RoundLens RegisterRoundParticipant(IGameRoundParticipant p) {


        return RegisterRoundParticipant(p, null);
    }

    public RoundLens RegisterRoundParticipant(IGameRoundParticipant p, IPromise participationFinished) {
        var info = new RoundParticipantInfo()
        {
            Participant = p
        };

        Participants.Add(info);
        // Without this promise, the participant stays in Participants for every later round.
        if(participationFinished != null) {
            participationFinished.Always(() => Participants.Remove(info));
        }

        // Null when no round is in progress, which includes before combat begins.
        var lens = TryCreateLensForCurrentRound(RoundParticipantLenses);

        if(lens != null) {
            lens.Promise.DebugObject = p.ToString();
        }

        return lens;
    }

    public List<PlayerState> RequestPlayerStates() 
    {
        // Returns the live list rather than a copy, or null when no state exists.
        return AllPlayerStates.Count > 0 ? AllPlayerStates : null;
    } 

	public RoundLens RequestLensForCurrentRound() {
	    var lens = TryCreateLensForCurrentRound(RoundParticipantLenses);
        if(lens != null) {
            lens.Promise.DebugObject = "Lens for current round";
        }
		return lens;
	}

	public RoundLens RequestInterstitialLensForCurrentRound() {
		var lens = RequestLensForCurrentRound();
        if(lens != null) {
            lens.Promise.DebugObject = "Interstial lens for current round";
            // Besides being an ordinary round lens, its promise is placed at the front of the
            // sequence controller's queue.
            CurrentSequenceController.PrependQueuedParticipant(lens.Promise);
        }

        return lens;
	}

	public RoundLens QueueInterstitialActionForCurrentRound(ISequencedParticipant p) {
        var lens = RequestLensForCurrentRound();
        if(lens != null) {
            lens.Promise.DebugObject = p.ToString();
            CurrentSequenceController.AppendQueuedParticipant(p, lens.Promise);
        }
        
	    return lens;
	}

	public RoundLens QueueInterstitialActionForCurrentRound(ISequencedParticipant p, int phase) {
	    var lens = RequestLensForCurrentRound();
        if(lens != null) {
            lens.Promise.DebugObject = p.ToString();
            // Queues at an explicit phase instead of appending to the end.
            CurrentSequenceController.QueueParticipant(p,phase, lens.Promise, false);
        }
        return lens;
	}

	public IPromise RequestPromiseForAllInterstitialLensesFinished() {
		// The same promise that AnyInterstitialLensesExist checks, so TryEndTurn waits on it too.
		return CurrentSequenceController.CurrentSequencePromise;
	}

	public RoundInfo RoundInfo {
		get {
			// Builds a fresh snapshot on every read.
			return CreateRoundInfo();
		}
	}

	void TryEndTurn() {
		// The implicit bool of a Unity object is false once it is destroyed. TurnNumber > 0 keeps
		// rounds from starting before TryBeginCombat.
		if(this && Encounter.Destroying == false && TurnNumber > 0 && LensUtilities.AnyLensesExist(RoundParticipantLenses) == false && AnyInterstitialLensesExist == false) {
            BeginNextRound();
        }
	}

	void BeginNextRound() {
        // If actually a round ago
        if( CurrentRound != null ) {
            // Resolving the old round finishes all of its outstanding lenses.
            CurrentRound.Resolve();

            // Increment player turn if we've finished a non-player round
            IsFriendlyRound = !IsFriendlyRound;
            if(IsFriendlyRound) {
                ++TurnNumber;
            }
        } 
        //This is the first turn, so let's do some initializations here
        else {
            // First round only: sets the start time, moves TurnNumber to 1 and refreshes the
            // friendly team before the shared steps below.
            CombatStartTimestamp = Time.unscaledTime;

            ++TurnNumber;

            FriendlyState.Refresh(CreateRoundInfo());
        }

        CurrentRound = new Deferred();

        foreach(var player in AllPlayerStates) {
            if(IsFriendlyRound == false) {
                // Character moves and shots are refreshed only when an AI round begins.
                player.Resources.Refresh();
            }
        }

        // Mana and cards refill only when the new round is friendly; for AI rounds this only
        // records the round info.
        FriendlyState.Refresh(CreateRoundInfo());

        // Inform participants
        var newLenses = new Queue<RoundLens>();
        // Creates one lens per participant first, then walks the list backwards. ParticipantsCache
        // thus holds the most recently registered participant first, and it stays fixed even if
        // BeginRound callbacks change Participants.
        for(int i = Participants.Count - 1; i >= 0; --i) {
            newLenses.Enqueue(TryCreateLensForCurrentRound(RoundParticipantLenses));
            ParticipantsCache.Add(Participants[i]);
        }

        for(int i = 0; i < ParticipantsCache.Count; ++i) {
            var lens = newLenses.Dequeue();

            // A participant removed by an earlier callback in this loop still has its lens
            // finished, so the lens cannot hold the round open.
            if (Participants.Contains(ParticipantsCache[i]))
            {
                ParticipantsCache[i].Participant.BeginRound(lens, CreateRoundInfo());
            }
            else //if this participant was released, cancel their lens
            {
                lens.Finish();
            }
        }

        ParticipantsCache.Clear();
	}

	/// <summary>
	/// Returns null unless a round is pending. When allFinished is given, it resolves as soon as a
	/// lens finishes and the manager has no lens left.
	/// </summary>
	RoundLens TryCreateLensForCurrentRound(LensManager<RoundLens> dataStructure, Deferred allFinished = null) {
        if(CurrentRound != null && CurrentRound.IsPending()) {
			var lens = dataStructure.CreateLens();

            if(allFinished != null) {
                lens.Always(() => {
                    if(LensUtilities.AnyLensesExist(dataStructure) == false) {
                        allFinished.Resolve();
                    }
                });
            }

			CurrentRound.Always(lens.Finish);
			return lens;
		}

		return null;
	}

    RoundInfo CreateRoundInfo() {
        // RoundNumber carries TurnNumber, so a friendly round and the following AI round report
        // the same number.
        return new RoundInfo(IsFriendlyRound, TurnNumber);
    }
}

public struct SpawnInfo {
    public ICharacterInfo Info;
    public SpineCharacter Skin;

    /// <summary>
    /// Takes the skin first; SpawnFriendlyTeam passes the character, then the class.
    /// </summary>
    public SpawnInfo(SpineCharacter skin, ICharacterInfo info) {
        Info = info;
        Skin = skin;
    }
}

public class PlayerState {
    public ICharacterInfo Info {
        get;
        private set;
    }

    public ResourceState Resources
    {
        get;
        private set;
    }

    public SpineCharacter Skin {
        get;
        private set;
    }

    public PlayerState(SpawnInfo spawnInfo) {
        Info = spawnInfo.Info;
        Skin = spawnInfo.Skin;
        // The same info object feeds ResourceState, so it has to be usable as an IResourceInfo.
        Resources = new ResourceState(spawnInfo.Info);
    }
}

public struct RoundInfo {
    public readonly bool IsFriendlyRound;
    public readonly int RoundNumber;

    public RoundInfo(bool friendly, int round) {
        IsFriendlyRound = friendly;
        RoundNumber = round;
    }
}

public class RoundLens : Lens
{
}

/// <summary>
/// Cards move from Deck to Hand and then to DiscardPile, and may be recycled into Deck; index 0 of
/// Deck is the top.
/// </summary>
public class MutableSlugPowerDeck :  ISlugPowerDeck {
    public int DeckSize
    {
        // Counts the deck and discard pile but not the hand.
        get { return Deck.Count + DiscardPile.Count; }
    }

    public int CardsPerHand { get; private set; }

    /// <summary>
    /// Clears all three piles; a null newDeck leaves the deck empty.
    /// </summary>
    public void ResetDeck(ISlugPowerSet newDeck = null, bool shuffle = true ) {
        Deck.Clear();
        Hand.Clear();
        DiscardPile.Clear();

        if(newDeck != null) {
            IEnumerable<SlugPower> toInsert = newDeck.SlugPowers;
            if(shuffle) {
                toInsert = toInsert.Shuffle();
            }

            Deck.AddRange(toInsert);
        }
    }

    public void ConsumeCard(int index) {
        // The index must be valid for Hand; the List indexer throws otherwise.
        var card = Hand[index];
        Hand.RemoveAt(index);
        DiscardPile.Add(card);
    }

    private List<SlugPower> Hand;
    private List<SlugPower> Deck;
    private List<SlugPower> DiscardPile;
    private bool DrawUpFromDiscardPile;

    public MutableSlugPowerDeck(int cardsPerHand, bool drawUpFromDiscardPile) {
        Deck = new List<SlugPower>();
        Hand = new List<SlugPower>();
        DiscardPile = new List<SlugPower>();
        DrawUpFromDiscardPile = drawUpFromDiscardPile;
        CardsPerHand = cardsPerHand;
    }

    public IList<SlugPower> CardsInHand {
        get {
            return Hand;
        }
    }

    public IList<SlugPower> CardsInDeck {
        get {
            return Deck;
        }
    }

    public void Refresh() {
        // Draws only the shortfall: with CardsPerHand 5 and 2 cards in hand, it draws 3 from the
        // top.
        int cardsToDraw = CardsPerHand - Hand.Count;
        if (cardsToDraw > 0) {
            DrawCards(cardsToDraw, SlugPowerDeckLocation.TopOfDeck);
        }
    }

    public void RedrawHand() {
        // The hand is shuffled back into the deck before a full hand is drawn; the discard pile is
        // untouched here.
        Deck = Deck.Concat(Hand).Shuffle().ToList();
        Hand.Clear();
        Refresh();
    }

    public void ReturnHandToDeck(SlugPowerDeckLocation to = SlugPowerDeckLocation.TopOfDeck) {
        switch (to) {
            case SlugPowerDeckLocation.TopOfDeck:
                // Keeps the hand's order, so the next top draws return the same cards in the same
                // order.
                Deck.InsertRange(0, Hand);
                break;
            case SlugPowerDeckLocation.BottomOfDeck:
                // Reverses the hand before appending it, so a later bottom draw, which reverses
                // again, restores the order: hand [A,B] becomes deck [...,B,A] and is drawn back
                // as [A,B].
                Hand.Reverse();
                Deck.AddRange(Hand);
                break;
        }

        Hand.Clear();
    }

    public void DrawCards(int toDraw, SlugPowerDeckLocation from = SlugPowerDeckLocation.TopOfDeck) {

        if (DrawUpFromDiscardPile) {
            // Recycles only when the deck holds fewer cards than requested.
            DrawIntoDeckFromDiscardPile(toDraw);
        }

        // A short deck gives a partial draw rather than an error. With toDraw 3, a deck of 1 and a
        // discard pile of 4, recycling draws 3; without it, 1 is drawn.
        toDraw = Mathf.Min(toDraw, Deck.Count);
        if (toDraw > 0) {
            switch (from) {
                case SlugPowerDeckLocation.TopOfDeck:
                    Hand.AddRange(Deck.Take(toDraw));
                    Deck.RemoveRange(0, toDraw);
                    break;
                case SlugPowerDeckLocation.BottomOfDeck:
                    var range = Deck.GetRange(Deck.Count - toDraw, toDraw);
                    range.Reverse();
                    Hand.AddRange(range);
                    Deck.RemoveRange(Deck.Count - toDraw, toDraw);
                    break;
            }
        }
    }

    public void DrawIntoDeckFromDiscardPile(int drawUpTo) {
        if (Deck.Count < drawUpTo) {
            // The whole discard pile is shuffled in, not just the number needed.
            Deck.AddRange(DiscardPile.Shuffle());
            DiscardPile.Clear();
        }
    }
}

public class TeamState {
    public int CurrentMana { get; private set; }
    public ISlugPowerDeck Deck {
        get { return MutableDeck; }
    }

    public int MaxMana {
        get {
            if(LastInfo.HasValue == false) {
                // Before any Refresh, the offset alone selects the round.
                return Info.ManaForRound(RoundOffset);
            }

            return Info.ManaForRound(LastInfo.Value.RoundNumber + RoundOffset);
        }
    }

    private ManaConfig Info;
    private MutableSlugPowerDeck MutableDeck;
    private RoundInfo? LastInfo;
    private int RoundOffset;

    public TeamState( ManaConfig info, MutableSlugPowerDeck deck)
    {
        Info = info;
        CurrentMana = MaxMana;
        MutableDeck = deck;
        ForceRefresh();
    }

    public void Refresh(RoundInfo info) {
        // Stored even for AI rounds, so MaxMana follows the round number.
        LastInfo = info;
        // Only refresh cards if we're friendly
        if(info.IsFriendlyRound) {
            ForceRefresh();
        }
    }

    private void ForceRefresh() {
        CurrentMana = MaxMana;
        MutableDeck.Refresh();
    }

    public bool SpendMana(int mana) {
        // All or nothing: it returns false and leaves mana unchanged when there is not enough.
        if (CurrentMana >= mana) {
            CurrentMana -= mana;
            return true;
        }

        return false;
    }

    public void GainMana(int mana) {
        // Capped at ManaCeiling.
        CurrentMana = Mathf.Min(Info.ManaCeiling, CurrentMana + mana);
    }

    public void AugmentManaCurve(int rounds) {
        if (rounds > 0) {
            RoundOffset += rounds;
        } else {
            // If negative offset should exceed 0, set it to as close to 0 as possible given our constraints
            if (RoundOffset + rounds <= 0) {
                RoundOffset = 0;
                if (LastInfo.HasValue) {
                    RoundOffset -= LastInfo.Value.RoundNumber;
                }
            } else {
                RoundOffset += rounds;
            }
        }
    }
}
