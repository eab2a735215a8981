using System.Linq;
using FluffyUnderware.Curvy;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class WorldMapTests
    {
        const string Start = "StartWaypoint";

        static IDWorldGraphNode Id(string name)
        {
            return name == Start ? Resources.Load<IDWorldGraphNode>("Data/WorldGraphNodes/" + Start) : new IDWorldGraphNode { name = name };
        }

        // The map scene's content: one spline through control points (x, 0, 0), a waypoint on each named point, a Curvy manager.
        static CurvySplineSegment[] Scene(float[] xs, params string[] waypoints)
        {
            new GameObject("Curvy").AddComponent<CurvyGlobalManager>();
            var spline = new GameObject("Path", typeof(CurvySpline), typeof(WorldGraphPathSpline));
            var points = xs.Select((x, i) =>
            {
                var cp = new GameObject("CP" + i).AddComponent<CurvySplineSegment>();
                cp.transform.SetParent(spline.transform);
                cp.transform.position = new Vector3(x, 0, 0);
                return cp;
            }).ToArray();
            for (int i = 0; i < waypoints.Length; i++)
            {
                if (waypoints[i] == "") continue;
                var w = new GameObject("W" + i).AddComponent<WorldGraphWaypoint>();
                w.Location = points[i];
                w.GraphNodeID = waypoints[i] == "-" ? null : Id(waypoints[i]);
            }
            return points;
        }

        static WorldGraph OpenMap(float[] xs, params string[] waypoints)
        {
            TestHost.Boot();
            SceneManager.LoadScene("WorldGraph");
            EngineLoop.RunFrame();
            Scene(xs, waypoints);
            var graph = new GameObject("WorldGraph").AddComponent<WorldGraph>();
            EngineLoop.RunFrames(3);
            return graph;
        }

        [Fact]
        public void TheMapBootsOnItsStoryWithThePlayerAtTheSavedWaypoint()
        {
            var graph = OpenMap(new[] { 0f, 5f, 10f }, Start, "", "Far");

            Assert.Empty(EngineLoop.Exceptions);
            Assert.Equal("WorldGraph", graph.SceneId);
            Assert.Equal("MainStory", graph.StoryId);
            var player = Object.FindObjectOfType<WorldPlayerCharacter>();
            Assert.NotNull(player);
            Assert.Equal(Vector3.zero, player.transform.position);
        }
    }
}
