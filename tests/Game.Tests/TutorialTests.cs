using System.Collections.Generic;
using System.Linq;
using DALRARA.SwitchBlade;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class TutorialTests
    {
        static T Mission<T>(GameObject manager) where T : TutorialMission => Scene<T>(typeof(T).Name, manager.transform);

        static T Scene<T>(string name, Transform parent, bool active = true) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent);
            go.SetActive(active);
            return go.AddComponent<T>();
        }

        // The map's fight leads to the tutorial's arena, as its scene holds it: the arena's ground and spawn points, and the tutorial encounter whose tutorialHud
        // holds the HUD's prefab instance, the mission tracker, the battle UI and the TutorialManager; `missions` gives the manager its
        // missions and the areas and buttons they name. A `deck` is the tutorial's own deck.
        static TutorialManager Tutorial(System.Action<GameObject, TutorialMissionTracker> missions, params string[] deck)
        {
            TutorialManager manager = null;
            FightTests.Ambush(6f, 10f, scene: encounter =>
            {
                var hud = Scene<TutorialBattleUI>("TutorialHud", encounter.transform, false).gameObject;
                Object.Instantiate(Resources.Load<GameObject>("ProgrammerPrefabs/HUD"), hud.transform);
                manager = Scene<TutorialManager>("Tutorial", hud.transform);
                missions(manager.gameObject, hud.AddComponent<TutorialMissionTracker>());
                typeof(CombatEncounter).GetField("IsTutorialEncounter", Private).SetValue(encounter, true);
                encounter.tutorialHud = hud;
                if (deck.Length == 0) return;
                var powers = ScriptableObject.CreateInstance<SlugPowerSetOverride>();
                typeof(SlugPowerSetOverride).GetField("Powers", Private).SetValue(powers, deck.Select(n => Resources.Load<SlugPower>("Data/Slugs/SlugPower/" + n)).ToList());
                encounter.gameObject.AddComponent<CombatEncounterDebugOverride>().FriendlyDeckOverride = powers;
            });
            return manager;
        }

        const System.Reflection.BindingFlags Private = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;

        static FriendlyCharacter Selected => FightTests.State.InjectResolveType<CombatSelectionController>().SelectedPlayer;

        // A tap on the mission's button, a wait, a slinger flung into the destination area, the dialog tapped to its end, the bandit
        // shot until it is gone: each step ends its own mission, in turn, and the tutorial is over.
        [Fact]
        public void ATutorialFightsMissionsEndOnThePlayersOwnSteps()
        {
            GameObject button = null;
            Collider area = null, marker = null;
            DialogTriggerTutorialMission dialog = null;
            var manager = Tutorial((tutorial, tracker) =>
            {
                var tap = Mission<ButtonTutorialMission>(tutorial);
                var click = Scene<Button>("Go", tracker.transform, false);
                button = tap.button = click.gameObject;
                click.onClick.AddListener(() => tracker.FinishButton(button)); // the click's wiring, naming the button
                tap.disableButtonAfter = true;
                Mission<DelayTutorialMission>(tutorial).countDownTimeInSec = 0.5f;
                var move = Mission<MoveToAreaTutorialMission>(tutorial);
                var arena = tracker.transform.parent;
                area = Scene<BoxCollider>("Destination", arena, false);
                ((BoxCollider)area).size = new Vector3(1.5f, 1f, 12f);
                area.transform.position = new Vector3(3f, 0.5f, 0f);
                area.isTrigger = true;
                area.gameObject.AddComponent<ListenForCollisionWithPlayerTutorial>();
                area.gameObject.AddComponent<OnActionDispatchEvent>().ToDispatch.AddListener(tracker.FinishCollision);
                area.gameObject.AddComponent<MeshRenderer>();
                move.destAreas.Add(area);
                move.hasMeshRenderer = move.isRendered = move.isFlashing = true;
                move.flashStartColor = move.flashEndColor = Color.red;
                move.flashLength = 1f;
                dialog = Mission<DialogTriggerTutorialMission>(tutorial);
                dialog.shade = Scene<Image>("Shade", tracker.transform, false).gameObject;
                dialog.dialogTracker = Scene<TutorialDialogTracker>("Dialog", tracker.transform, false);
                dialog.dialogTracker.gameObject.AddComponent<DialogActivator>();
                foreach (var line in new[] { "tutorial_aim", "tutorial_shoot" })
                {
                    var entry = dialog.dialogTracker.gameObject.AddComponent<DialogFactory>();
                    entry.Character = Resources.Load<SpineCharacter>("Data/SpineCharacters/Eli");
                    entry.LocalizedStringId = line;
                }
                marker = Scene<SphereCollider>("BanditMarker", arena, false);
                marker.transform.position = new Vector3(-2f, 3f, -5f);
                Mission<RemoveEnemyTutorialMission>(tutorial).enemyTrackColliders.Add(marker);
            });
            var bandit = FightTests.Bandit;
            var hero = Selected;
            Assert.Equal(0, manager.MissionIndex);
            TestHost.Tap(button);
            EngineLoop.RunFrame();
            Assert.Equal(1, manager.MissionIndex);
            Assert.False(button.activeSelf || area.gameObject.activeSelf);
            EngineLoop.RunFrames(20);
            Assert.Equal(1, manager.MissionIndex);
            EngineLoop.RunFrames(20);
            Assert.Equal(2, manager.MissionIndex);
            Assert.True(area.gameObject.activeSelf && area.GetComponent<MeshRenderer>().enabled);
            Assert.Equal(Color.red, area.GetComponent<MeshRenderer>().material.GetColor("_Color"));

            FightTests.FlingIntoBandit(hero);
            Assert.Equal(3, manager.MissionIndex);
            Assert.False(area.gameObject.activeSelf);
            Assert.True(dialog.shade.activeSelf);
            WorldMapTests.TapDialog();
            EngineLoop.RunFrame();
            Assert.Equal(3, manager.MissionIndex); // the dialog's first line
            WorldMapTests.TapDialog();
            EngineLoop.RunFrame();
            Assert.Equal(4, manager.MissionIndex);
            Assert.False(dialog.shade.activeSelf);
            Assert.True(marker.gameObject.activeSelf);

            FightTests.ShootUntilDefeated(bandit, () => Assert.True(FightTests.Hp(bandit) == 0 || manager.CurrentMission.state == TutorialMission.MissionState.IN_PROGRESS));
            for (int i = 0; i < 600 && !manager.IsTutorialOver; i++) EngineLoop.RunFrame();
            Assert.True(manager.IsTutorialOver);
            Assert.False(marker.gameObject.activeSelf);
            Assert.Empty(EngineLoop.Exceptions);
        }

        // Two button missions in turn, the first hiding its button once tapped, the next keeping its own: a tap ends the current one alone,
        // each as its own mission says.
        [Fact]
        public void AButtonTapEndsOnlyTheCurrentButtonMission()
        {
            var buttons = new List<GameObject>();
            GameObject arrow = null;
            var manager = Tutorial((tutorial, tracker) =>
            {
                foreach (var hide in new[] { true, false })
                {
                    var tap = Mission<ButtonTutorialMission>(tutorial);
                    var click = Scene<Button>("Go", tracker.transform, false);
                    var button = tap.button = click.gameObject;
                    click.onClick.AddListener(() => tracker.FinishButton(button));
                    tap.disableButtonAfter = hide;
                    buttons.Add(button);
                    arrow = tap.arrowPointer = Scene<Image>("Arrow", tracker.transform, false).gameObject;
                }
            });
            TestHost.Tap(buttons[0]);
            EngineLoop.RunFrame();
            Assert.Equal(1, manager.MissionIndex);
            Assert.False(buttons[0].activeSelf);
            Assert.True(buttons[1].activeSelf && arrow.activeSelf);
            TestHost.Tap(buttons[1]);
            EngineLoop.RunFrame();
            Assert.True(manager.IsTutorialOver);
            Assert.True(buttons[1].activeSelf);
            Assert.False(arrow.activeSelf);
            Assert.Empty(EngineLoop.Exceptions);
        }

        // The tutorial's deck in hand, Fireball disabled by its mission: a drag of it from the HUD plays nothing, one of Ice Shard does.
        [Fact]
        public void TheCardASkillMissionDisablesCannotBePlayedFromTheTutorialHud()
        {
            Tutorial((tutorial, tracker) => Mission<SkillButtonEnablerTutorialMission>(tutorial).disableSkillCardList.Add("Fireball"), "InfurnusFireball", "FrostcrawlerIceShard");
            var state = FightTests.State;
            var hero = Selected;
            Assert.Equal((false, true), (FightTests.Available("Fireball"), FightTests.Available("Ice Shard")));
            FightTests.Play("Fireball", FightTests.Screen(hero, new Vector3(3f, 0f, 0f))); // onto the ground towards the bandit
            Assert.Equal(1, state.FriendlyState.CurrentMana);
            Assert.Equal(2, state.FriendlyState.Deck.CardsInHand.Count);
            FightTests.Play("Ice Shard", FightTests.Screen(hero, new Vector3(3f, 0f, 0f)));
            Assert.Equal(0, state.FriendlyState.CurrentMana);
            Assert.Equal("Fireball", state.FriendlyState.Deck.CardsInHand.Single().Name);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void FingerTapAndPointingAnimsPlayOverTime()
        {
            TestHost.Start();
            var finger = new GameObject("FingerUI").AddComponent<TutorialFingerUI>();
            finger.fingerUI = new GameObject("Finger");
            finger.fingerUI.SetActive(false);
            finger.fingerAnim = finger.fingerUI.AddComponent<Animator>();
            var start = new GameObject("Start").transform;
            start.localPosition = new Vector3(3, 4, 0);
            finger.SetUpAndStartTapAction(start, false, 0.2f, 0.2f);
            Assert.True(finger.fingerUI.activeSelf);
            Assert.Equal(new Vector3(3, 4, 0), finger.fingerUI.transform.position);
            Assert.True(finger.fingerAnim.GetBool("DragDown"));
            EngineLoop.RunFrames(15);
            Assert.True(finger.fingerAnim.GetBool("DragUp") && !finger.fingerAnim.GetBool("DragDown"));
            var hud = new GameObject("Hud").transform; // a start within the HUD: the finger goes to its place on the screen
            hud.position = new Vector3(1, 1, 0);
            start.SetParent(hud, false);
            finger.ResetAction();
            finger.SetUpAndStartTapAction(start, false, 0.2f, 0.2f);
            Assert.Equal(new Vector3(4, 5, 0), finger.fingerUI.transform.position);

            var pointer = new GameObject("Pointer");
            pointer.SetActive(false);
            var anim = pointer.AddComponent<TutorialPointingAnim>();
            anim.moveByY = 2f;
            anim.time = 0.5f;
            pointer.SetActive(true);
            EngineLoop.RunFrames(30);
            Assert.Equal(2f, pointer.transform.position.y, 2);
            var pulse = new GameObject("Pulse");
            pulse.SetActive(false);
            var grow = pulse.AddComponent<TutorialPulseAnim>();
            grow.scaleX = grow.scaleY = grow.scaleZ = 2f;
            grow.time = 0.5f;
            pulse.SetActive(true);
            EngineLoop.RunFrames(30);
            Assert.Equal(2f, pulse.transform.localScale.x, 2);
            pointer.SetActive(false);
            EngineLoop.RunFrame();
            Assert.Null(pointer.GetComponent<iTween>());
            Assert.Empty(EngineLoop.Exceptions);
        }
    
        [Fact]
        public void FingerMovesToTargetThenRestartsAndMovesByFromTheHero()
        {
            var encounter = ScreenTests.Fight();
            EngineLoop.RunFrames(3);
            var state = DALRARA.SwitchBlade.SwitchBladeBehaviourExtensions.InjectResolveType<CombatState>(encounter);
            var finger = new GameObject("FingerUI").AddComponent<TutorialFingerUI>();
            finger.fingerUI = new GameObject("Finger");
            finger.fingerAnim = finger.fingerUI.AddComponent<Animator>();
            var from = new GameObject("From").transform;
            var to = new GameObject("To").transform;
            to.position = new Vector3(10, 0, 0);
            finger.SetUpAndStartMoveToAction(0.5f, false, from, to, 0.1f, 0.3f, state);
            Assert.True(finger.fingerAnim.GetBool("DragDown"));
            EngineLoop.RunFrames(40);
            Assert.Equal(10f, finger.fingerUI.transform.position.x, 2);
            Assert.True(finger.fingerAnim.GetBool("DragUp"));
            EngineLoop.RunFrames(20);
            Assert.True(finger.fingerUI.activeSelf && finger.fingerAnim.GetBool("DragDown"));
            Assert.True(finger.fingerUI.transform.position.x < 10f);

            finger.StopAction();
            Assert.False(finger.fingerUI.activeSelf);
            var heroes = new List<FriendlyCharacter>();
            state.ListFriendlyCharacters(heroes);
            var hero = heroes[0].transform.position;
            finger.fingerUI.SetActive(false);
            finger.SetUpStartMoveByAction(null, false, 0.3f, 2f, 0f, 0f, 0.1f, 0.1f, state);
            EngineLoop.RunFrames(30);
            Assert.True(finger.fingerUI.activeSelf);
            Assert.True(finger.fingerUI.transform.position.x > hero.x);

            // A fresh finger moves by the amount from a start of its own, and one to the skill card runs its tweens one at a time.
            finger.StopAction();
            TutorialFingerUI Finger()
            {
                var f = new GameObject("FingerUI").AddComponent<TutorialFingerUI>();
                f.fingerUI = new GameObject("Finger");
                f.fingerUI.SetActive(false);
                f.fingerAnim = f.fingerUI.AddComponent<Animator>();
                return f;
            }
            var mover = Finger();
            from.position = new Vector3(-20, 0, 0);
            mover.SetUpStartMoveByAction(from, false, 0.3f, 2f, 0f, 0f, 0.1f, 0.1f, state);
            var card = Finger();
            var hud = new GameObject("SpecialMoveHUD");
            hud.SetActive(false);
            card.specialMoveHud = hud.AddComponent<SpecialMoveHUD>();
            card.SetUpAndStartMoveToAction(0.5f, true, from, to, 0.1f, 0.3f, state);
            float farthest = float.MinValue;
            int tweens = 0;
            for (int i = 0; i < 60; i++)
            {
                EngineLoop.RunFrame();
                if (mover.fingerUI.activeSelf) farthest = Mathf.Max(farthest, mover.fingerUI.transform.position.x);
                tweens = Mathf.Max(tweens, Mathf.Max(mover.fingerUI.GetComponents<iTween>().Length, card.fingerUI.GetComponents<iTween>().Length));
            }
            Assert.Equal(-18f, farthest, 2);
            Assert.Equal(1, tweens);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
