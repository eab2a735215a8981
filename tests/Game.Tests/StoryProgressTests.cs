using System;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class StoryProgressTests
    {
        [Fact]
        public void StoryProgressIsCompletedThroughHandlesAndLoadedOnTheNextStart()
        {
            TestHost.Boot();
            var stories = TestHost.Resolve<WGStoryManager>();
            var observer = TestHost.Resolve<IWGReadableStoryProvider>().Observer;
            Assert.Equal(WGStoryState.NotStarted, observer.GetStoryState("MainStory"));

            stories.RecreateStory("MainStory");
            Assert.True(ES2.Exists("Data.txt?tag=StoryState"));
            Assert.Equal(WGStoryState.InProgress, observer.GetStoryState("MainStory"));
            using (var element = stories.GetCompletableStoryElement("MainStory", "BridgeFight"))
            {
                element.CompleteStoryElement();
                Assert.False(observer.GetStoryElementIsComplete("MainStory", "BridgeFight"));
            }
            Assert.True(observer.GetStoryElementIsComplete("MainStory", "BridgeFight"));
            using (var data = stories.GetWritableStoryElement("MainStory", "Camp"))
            {
                data.WriteInt("Visits", 2);
                data.WriteString("Leader", "Eli");
            }
            using (var data = stories.GetWritableStoryElement("MainStory", "Camp")) data.WriteInt("Wins", 1);
            var snapshot = stories.CreateSnapshot();
            using (var story = stories.GetCompletableStory("MainStory"))
            {
                story.CompleteStory();
            }
            Assert.Equal(WGStoryState.Completed, observer.GetStoryState("MainStory"));
            Assert.Equal(1, observer.GetTotalStoryCompletions("MainStory"));
            Assert.Equal(WGStoryState.InProgress, snapshot.GetStoryState("MainStory"));
            Assert.Equal(0, snapshot.GetTotalStoryCompletions("MainStory"));
            Assert.True(snapshot.GetStoryElementIsComplete("MainStory", "BridgeFight"));

            TestHost.Restart();
            stories = TestHost.Resolve<WGStoryManager>();
            observer = stories.ObservableStory;
            Assert.Equal(WGStoryState.Completed, observer.GetStoryState("MainStory"));
            Assert.Equal(1, observer.GetTotalStoryCompletions("MainStory"));
            Assert.True(observer.GetStoryElementIsComplete("MainStory", "BridgeFight"));
            using (var data = stories.GetReadableStoryElement("MainStory", "Camp"))
            {
                Assert.True(data.TryReadInt("Visits", out int visits) && visits == 2);
                Assert.True(data.TryReadString("Leader", out string leader) && leader == "Eli");
                Assert.True(data.TryReadInt("Wins", out int wins) && wins == 1);
                Assert.False(data.TryReadInt("Leader", out _));
            }

            stories.RecreateStory("MainStory");
            Assert.Equal(WGStoryState.InProgress, observer.GetStoryState("MainStory"));
            Assert.False(observer.GetStoryElementIsComplete("MainStory", "BridgeFight"));
            using (var story = stories.GetCompletableStory("MainStory")) story.CompleteStory();
            Assert.Equal(2, observer.GetTotalStoryCompletions("MainStory"));
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void HandlesCompleteOnlyWhenAskedAndOnlyOnce()
        {
            TestHost.Boot();
            var stories = TestHost.Resolve<WGStoryManager>();
            Assert.Null(stories.GetCompletableStory("Unknown"));
            Assert.Null(stories.GetCompletableStoryElement("Unknown", "A"));
            Assert.Null(stories.GetWritableStoryElement("Unknown", "A"));
            Assert.Null(stories.GetReadableStoryElement("Unknown", "A"));

            stories.RecreateStory("SideStory");
            var element = stories.GetCompletableStoryElement("SideStory", "A");
            element.Dispose();
            Assert.False(stories.ObservableStory.GetStoryElementIsComplete("SideStory", "A"));
            Assert.Throws<ObjectDisposedException>(() => element.CompleteStoryElement());
            Assert.Throws<ObjectDisposedException>(() => element.Dispose());
            var story = stories.GetCompletableStory("SideStory");
            story.CompleteStory();
            story.Dispose();
            Assert.Throws<ObjectDisposedException>(() => story.Dispose());
            using (var again = stories.GetCompletableStory("SideStory")) again.CompleteStory();
            Assert.Equal(1, stories.ObservableStory.GetTotalStoryCompletions("SideStory"));
            var data = stories.GetWritableStoryElement("SideStory", "B");
            data.Dispose();
            Assert.Throws<ObjectDisposedException>(() => data.WriteInt("x", 1));
        }
    }
}
