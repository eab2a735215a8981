using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class TutorialTests
    {
        static T Mission<T>(GameObject manager) where T : TutorialMission
        {
            var go = new GameObject(typeof(T).Name);
            go.transform.SetParent(manager.transform);
            return go.AddComponent<T>();
        }

        [Fact]
        public void TutorialManagerRunsMissionsInOrderOnTrackerEvents()
        {
            TestHost.Boot();
            new GameObject("Tracker").AddComponent<TutorialMissionTracker>();
            var battleUI = new GameObject("BattleUI").AddComponent<TutorialBattleUI>();
            var root = new GameObject("Tutorial");
            var manager = root.AddComponent<TutorialManager>();
            var button = Mission<ButtonTutorialMission>(root);
            button.button = new GameObject("Button");
            button.button.SetActive(false);
            button.disableButtonAfter = true;
            Mission<DelayTutorialMission>(root).countDownTimeInSec = 0.5f;
            var area = Mission<MoveToAreaTutorialMission>(root);
            area.destAreas.Add(new GameObject("Area").AddComponent<BoxCollider>());
            var areaLook = area.destAreas[0].gameObject.AddComponent<MeshRenderer>();
            area.hasMeshRenderer = area.isFlashing = true;
            area.flashStartColor = area.flashEndColor = Color.red;
            area.flashLength = 1f;
            var dialog = Mission<DialogTriggerTutorialMission>(root);
            dialog.shade = new GameObject("Shade");
            dialog.dialogTracker = new GameObject("Dialog").AddComponent<TutorialDialogTracker>();
            dialog.dialogTracker.gameObject.SetActive(false);
            var enemies = Mission<RemoveEnemyTutorialMission>(root);
            enemies.enemyTrackColliders.Add(new GameObject("E1").AddComponent<BoxCollider>());
            enemies.enemyTrackColliders.Add(new GameObject("E2").AddComponent<BoxCollider>());
            var skills = Mission<SkillButtonEnablerTutorialMission>(root);
            skills.disableSkillCardList.Add("Fireball");

            EngineLoop.RunFrames(2);
            Assert.Equal(0, manager.MissionIndex);
            Assert.True(button.button.activeSelf);
            TutorialMissionTracker.CollisionFinished();
            Assert.Equal(TutorialMission.MissionState.NOT_START, area.state);

            TutorialMissionTracker.ButtonFinished(button.button);
            Assert.False(button.button.activeSelf);
            EngineLoop.RunFrames(10);
            Assert.Equal(1, manager.MissionIndex);
            EngineLoop.RunFrames(30);
            Assert.Equal(2, manager.MissionIndex);
            Assert.False(areaLook.enabled);
            Assert.Equal(Color.red, areaLook.material.GetColor("_Color"));

            TutorialMissionTracker.CollisionFinished();
            Assert.False(area.destAreas[0].gameObject.activeSelf);
            EngineLoop.RunFrame();
            Assert.True(dialog.shade.activeSelf && dialog.dialogTracker.gameObject.activeSelf);
            TutorialMissionTracker.DialogFinished();
            Assert.False(dialog.shade.activeSelf);
            EngineLoop.RunFrame();

            TutorialMissionTracker.EnemyRemoved();
            EngineLoop.RunFrame();
            Assert.Equal(4, manager.MissionIndex);
            TutorialMissionTracker.EnemyRemoved();
            EngineLoop.RunFrames(3);
            Assert.True(manager.IsTutorialOver);
            Assert.Equal(new List<string> { "Fireball" }, battleUI.disableSkillCards);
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
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
