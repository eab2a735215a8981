using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class DialogTests
    {
        static DialogActivator Conversation(params (bool right, string line)[] entries)
        {
            var go = new GameObject("Conversation");
            var activator = go.AddComponent<DialogActivator>();
            foreach (var (right, line) in entries)
            {
                var entry = go.AddComponent<DialogFactory>();
                entry.Character = ScriptableObject.CreateInstance<SpineCharacter>();
                entry.Character.name = "Eli";
                entry.Character.AlignRightInDialog = right;
                entry.Character.ScaleInDialog = 2;
                entry.LocalizedStringId = line;
            }
            return activator;
        }

        static DialogEntry Shown(DialogQueue queue) => queue.Content.GetComponentsInChildren<DialogEntry>().Single();

        [Fact]
        public void ActivateShowsEachEntryInTurnAndResolvesAfterTheLast()
        {
            TestHost.Boot();
            var first = Conversation((false, "line_hello"), (true, "line_reply"));
            var second = Conversation((false, "line_later"));
            EngineLoop.RunFrame();
            bool done = false;
            first.Activate().Done(() => done = true);
            second.ActivateAndForget();
            var queue = TestHost.Resolve<DialogQueue>();
            EngineLoop.RunFrame();

            var entry = Shown(queue);
            Assert.True(queue.Canvas.gameObject.activeSelf);
            Assert.Equal(("Eli", "line_hello"), (entry.CharacterName.text, entry.Dialog.text));
            Assert.Equal(1f, entry.transform.localScale.x);
            var portrait = entry.transform.GetChild(0).GetComponent<DialogPortraitContainer>();
            var character = portrait.CharacterMountPoint.GetChild(0);
            Assert.NotNull(character.GetComponent<MeshRendererToCanvasRenderer>());
            Assert.False(character.GetComponent<MeshRenderer>().enabled);
            Assert.Equal(2f, character.localScale.x);
            var skin = character.GetComponent<MeshRenderer>(); // the skeleton's atlas pages, as its renderer sets them
            skin.sharedMaterials = new[] { new Material() };
            EngineLoop.RunFrame();
            var copies = character.GetComponent<MeshRendererToCanvasRenderer>().Materials;
            skin.sharedMaterials = new[] { new Material(), new Material() };
            EngineLoop.RunFrame();
            Assert.False(copies.Single());
            Assert.True(character.GetComponent<MeshRendererToCanvasRenderer>().Materials.All(m => m));

            queue.ConsumeCurrent();
            EngineLoop.RunFrame();
            entry = Shown(queue);
            Assert.Equal("line_reply", entry.Dialog.text);
            Assert.Equal(-1f, entry.transform.localScale.x);
            Assert.All(entry.GetComponentsInChildren<Text>(), t => Assert.Equal((-1f, TextAnchor.MiddleRight), (t.transform.localScale.x, t.alignment)));
            Assert.False(done);

            queue.ConsumeCurrent();
            Assert.True(done);
            EngineLoop.RunFrame();
            Assert.Equal("line_later", Shown(queue).Dialog.text);
            queue.ConsumeCurrent();
            EngineLoop.RunFrames(2);
            Assert.False(queue.Canvas.gameObject.activeSelf);
            Assert.Empty(queue.Content.GetComponentsInChildren<DialogEntry>());
            bool none = false;
            Conversation().Activate().Done(() => none = true);
            Assert.True(none);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
