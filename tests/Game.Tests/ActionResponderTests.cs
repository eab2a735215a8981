using System.Linq;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.AnimParameters;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class ActionResponderTests
    {
        int dispatched;

        public ActionResponderTests()
        {
            TestHost.Boot();
        }

        static Animator MakeAnimator(params string[] parameters)
        {
            var animator = new GameObject("animated").AddComponent<Animator>();
            animator.runtimeAnimatorController = new RuntimeAnimatorController();
            animator.runtimeAnimatorController.parameters = System.Array.ConvertAll(parameters, p => new AnimatorControllerParameter { name = p });
            return animator;
        }

        [Fact]
        public void ListenForEventDispatchesToEveryResponderOnItsObject()
        {
            var animator = MakeAnimator("Burst");
            var target = new GameObject("target");
            var lamp = new GameObject("lamp").AddComponent<FaceCamera>();
            lamp.enabled = false;
            var host = new GameObject("sfx");
            var listener = host.AddComponent<ListenForEvent>();
            host.AddComponent<OnActionDispatchEvent>().ToDispatch.AddListener(() => dispatched++);
            host.AddComponent<DestroyGameObjectOnAction>().Object = target;
            var enable = host.AddComponent<EnableComponentOnAction>();
            enable.Component = lamp;
            enable.RevertOnExit = true;
            host.AddComponent<OnActionSetMecanimTrigger>().ToTrigger = new AnimParameterSelector { Parent = animator, Name = "Burst" };

            listener.TriggerEvent();
            EngineLoop.RunFrame();

            Assert.Equal(1, dispatched);
            Assert.False(target);
            Assert.True(lamp.enabled);
            Assert.True(animator.GetBool("Burst"));
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void ListenForAnimatorStateFiresOnceEachTimeItIsInTheStateLongEnough()
        {
            var animator = MakeAnimator();
            var host = new GameObject("watcher");
            var listener = host.AddComponent<ListenForAnimatorState>();
            listener.State = new AnimStateHandle { Parent = animator, StateName = "Dying" };
            listener.MinimumTimeInState = 0.5f;
            host.AddComponent<OnActionDispatchEvent>().ToDispatch.AddListener(() => dispatched++);

            EngineLoop.RunFrame();
            animator.Play("Dying", 0, 0.2f);
            EngineLoop.RunFrame();
            Assert.Equal(0, dispatched);
            animator.Play("Dying", 0, 0.7f);
            EngineLoop.RunFrames(2);
            Assert.Equal(1, dispatched);
            animator.Play("Idle", 0, 0f);
            EngineLoop.RunFrame();
            animator.Play("Dying", 0, 0.7f);
            EngineLoop.RunFrames(2);
            Assert.Equal(2, dispatched);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void ObjectEnabledHandsAPromiseThatRevertsWhenTheObjectIsDisabled()
        {
            var lamp = new GameObject("lamp");
            lamp.SetActive(false);
            var host = new GameObject("zone");
            host.AddComponent<ListenForObjectEnabled>();
            var enable = host.AddComponent<EnableComponentOnAction>();
            enable.Object = lamp;
            enable.RevertOnExit = true;
            var once = new GameObject("once");
            once.AddComponent<ListenForObjectEnabled>().OnceOnly = true;
            once.AddComponent<OnActionDispatchEvent>().ToDispatch.AddListener(() => dispatched++);

            EngineLoop.RunFrame();
            Assert.True(lamp.activeSelf);
            host.SetActive(false);
            Assert.False(lamp.activeSelf);
            host.SetActive(true);
            Assert.True(lamp.activeSelf);

            once.SetActive(false);
            once.SetActive(true);
            Assert.Equal(1, dispatched);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void SkipCampfireLogoDispatchesOnlyWhenThePendingCampfireAsksForIt()
        {
            var quiet = new GameObject("quiet");
            quiet.AddComponent<ListenForSkipCampfireLogo>();
            quiet.AddComponent<OnActionDispatchEvent>().ToDispatch.AddListener(() => dispatched++);
            EngineLoop.RunFrame();
            Assert.Equal(0, dispatched);

            TestHost.Resolve<PendingCampfire>().SetPendingSceneData(new PendingCampfireInfo(false));
            var skip = new GameObject("skip");
            skip.AddComponent<ListenForSkipCampfireLogo>();
            skip.AddComponent<OnActionDispatchEvent>().ToDispatch.AddListener(() => dispatched++);
            EngineLoop.RunFrame();
            Assert.Equal(1, dispatched);
            Assert.Empty(EngineLoop.Exceptions);
        }

        // A shot dropped on a slinger hits it, then the ground: each hit dispatches once though the shot was disabled and enabled.
        [Fact]
        public void ShotHitListenersDispatchOncePerHitAcrossDisableAndEnable()
        {
            var shot = new GameObject("shot", typeof(Rigidbody));
            shot.AddComponent<SphereCollider>().isTrigger = true;
            var explode = shot.AddComponent<ExplodeOnContact>();
            explode.DestroyOnExplode = false;
            explode.RespectTimer = false;
            shot.AddComponent<ListenForKinematicShotHittingTarget>();
            shot.AddComponent<ListenForKinematicShotHittingHumanPlayer>();
            shot.AddComponent<OnActionDispatchEvent>().ToDispatch.AddListener(() => dispatched++);
            shot.transform.position = new Vector3(0, 3, 0);
            PhysicsZoneTests.CombatScene(new System.Collections.Generic.List<FriendlyCharacter>(), shot);
            shot.SetActive(false);
            shot.SetActive(true);

            EngineLoop.RunFrames(34);
            Assert.Equal(2, dispatched);
            EngineLoop.RunFrames(12);
            Assert.Equal(3, dispatched);
            Assert.True(EngineLoop.Exceptions.Count == 0, string.Join("\n", EngineLoop.Exceptions));
        }

        // Pickups on both friendly spawn points: the slingers collect the first, then the second once it shows.
        [Fact]
        public void CollectibleSequenceCompletionDispatchesOnceTheLastIsCollected()
        {
            var sequence = new GameObject("sequence");
            sequence.AddComponent<CollectibleSequence>();
            var pickups = new[] { new Vector3(0, 0.5f, 0), new Vector3(0, 0.5f, 3) }.Select(at =>
            {
                var pickup = new GameObject("pickup").AddComponent<SphereCollider>();
                pickup.isTrigger = true;
                pickup.transform.SetParent(sequence.transform);
                pickup.transform.position = at;
                return pickup.gameObject.AddComponent<Collectible>();
            }).ToArray();
            sequence.AddComponent<ListenForCollectibleSequenceComplete>();
            sequence.AddComponent<OnActionDispatchEvent>().ToDispatch.AddListener(() => dispatched++);
            PhysicsZoneTests.CombatScene(new System.Collections.Generic.List<FriendlyCharacter>(), sequence);
            EngineLoop.RunFrame();

            Assert.True(pickups.All(p => p.IsCollected));
            Assert.Equal(1, dispatched);
            Assert.True(EngineLoop.Exceptions.Count == 0, string.Join("\n", EngineLoop.Exceptions));
        }

        // A blob of goo falls on a patch of ice: the ice's responders get the goo's effect and clear it.
        [Fact]
        public void SlugEffectContactHandsTheOtherEffectToTheResponders()
        {
            var effect = new GameObject("ice");
            effect.AddComponent<SphereCollider>();
            effect.AddComponent<SlugEffectTracker>();
            effect.AddComponent<ListenForContactWithSlugEffect>();
            effect.AddComponent<OnActionClearSlugEffect>();
            effect.AddComponent<OnActionDispatchEvent>().ToDispatch.AddListener(() => dispatched++);
            effect.transform.position = new Vector3(0, 0.5f, -5);
            var other = new GameObject("goo", typeof(Rigidbody), typeof(SphereCollider), typeof(SlugEffectTracker));
            other.transform.position = new Vector3(0, 3, -5);
            PhysicsZoneTests.CombatScene(new System.Collections.Generic.List<FriendlyCharacter>(), effect, other);
            EngineLoop.RunFrames(40);

            Assert.Equal(1, dispatched);
            Assert.False(other);
            Assert.True(effect);
            Assert.True(EngineLoop.Exceptions.Count == 0, string.Join("\n", EngineLoop.Exceptions));
        }

        [Fact]
        public void RoundListenersDispatchAsTheRoundsGoBy()
        {
            int phases = 0, elapsed = 0;
            var human = Resources.Load<RoundSequencePhase>("Data/RoundSequencePhases/Human");
            var phase = new GameObject("phase");
            var phaseListener = phase.AddComponent<ListenForRoundSequencePhase>();
            phaseListener.Phase = human;
            phaseListener.MatchingRoundOnly = true;
            phase.AddComponent<OnActionDispatchEvent>().ToDispatch.AddListener(() => phases++);
            var timer = new GameObject("timer");
            var timerListener = timer.AddComponent<ListenForRoundsElapsed>();
            timerListener.Phase = human;
            timerListener.InitialRoundCounters = 2;
            timer.AddComponent<OnActionDispatchEvent>().ToDispatch.AddListener(() => elapsed++);
            int touching = 0;
            var zone = new GameObject("zone");
            zone.AddComponent<BoxCollider>().isTrigger = true;
            zone.transform.position = new Vector3(0, 0.5f, 0);
            zone.AddComponent<ListenForPlayersTouchingOnRoundPhase>().Phase = human;
            zone.AddComponent<OnActionDispatchEvent>().ToDispatch.AddListener(() => touching++);
            var encounter = PhysicsZoneTests.CombatScene(new System.Collections.Generic.List<FriendlyCharacter>(), phase, timer, zone);
            var state = encounter.InjectResolveType<CombatState>();
            Assert.Equal(1, phases);
            Assert.Equal(0, elapsed);
            Assert.Equal(1, touching);
            for (int round = 0; round < 2; round++)
            {
                EngineLoop.RunFrame(); // the End Turn button shows the turn may end
                TestHost.Tap(Object.FindObjectOfType<EndTurn>().gameObject);
                EngineLoop.RunFrame();
                for (int i = 0; i < 600 && !state.RoundInfo.IsFriendlyRound; i++)
                    EngineLoop.RunFrame(1f / 30f);
                Assert.Equal(1, elapsed);
                Assert.Equal(3 + 2 * round, touching);
            }
            Assert.Equal(3, phases);
            Assert.True(EngineLoop.Exceptions.Count == 0, string.Join("\n", EngineLoop.Exceptions));
        }

        [Fact]
        public void AnimParameterSelectorSetsKnownParametersByName()
        {
            var animator = MakeAnimator("Hit", "Walking", "Count", "Speed");
            new AnimParameterSelector { Parent = animator, Name = "Walking" }.ApplyBool(true);
            new AnimParameterSelector { Parent = animator, Name = "Count" }.ApplyInteger(3);
            new AnimParameterSelector { Parent = animator, Name = "Speed" }.ApplyFloat(2.5f);
            var hit = new AnimParameterSelector { Parent = animator, Name = "Hit" };
            hit.ApplyTrigger();
            Assert.True(animator.GetBool("Hit"));
            hit.ResetTrigger();
            Assert.False(animator.GetBool("Hit"));
            Assert.True(animator.GetBool("Walking"));
            Assert.Equal(3, animator.GetInteger("Count"));
            Assert.Equal(2.5f, animator.GetFloat("Speed"));

            new AnimParameterSelector { Parent = animator, Name = "Missing" }.ApplyBool(true);
            Assert.False(animator.GetBool("Missing"));
            new AnimParameterSelector { Parent = new GameObject("bare").AddComponent<Animator>(), Name = "Hit" }.ApplyTrigger();
            new AnimParameterSelector().ApplyTrigger();
        }

        [Fact]
        public void AnimStateHandleQueriesAndPlaysItsState()
        {
            var animator = MakeAnimator();
            var state = new AnimStateHandle { Parent = animator, StateName = "Idle" };
            Assert.False(state.IsInSelectedState);
            Assert.True(float.IsNaN(state.NormalizedTimeInState));
            state.SetTimeInState(0.25f);
            Assert.True(state.IsInSelectedState);
            Assert.Equal(0.25f, state.NormalizedTimeInState);
            Assert.False(new AnimStateHandle { Parent = animator, Layer = 1, StateName = "Idle" }.IsInSelectedState);
            Assert.False(new AnimStateHandle { StateName = "Idle" }.CanSetTimeInState);
        }
    }
}
