using System;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class PoolingTests
    {
        public class NameSource : MonoBehaviour, IPropertySource<string>
        {
            public string Value;
            public bool TryGetProperty(out string result) { result = Value; return !string.IsNullOrEmpty(result); }
        }

        public class DestroyListener : MonoBehaviour { public bool Notified; void OnGameplayDestroy() { Notified = true; } }

        readonly PoolingService pool;
        int built;

        public PoolingTests()
        {
            EngineLoop.Reset();
            pool = new PoolingService.Factory().Create(new GameObject("owner").transform);
        }

        Transform Make() { built++; return new GameObject("shot").transform; }

        [Fact]
        public void PropertiesComeFromSourcesOrComponentsOnTheObjectOrItsParents()
        {
            var root = new GameObject("root");
            var child = new GameObject("child");
            child.transform.SetParent(root.transform);
            root.AddComponent<NameSource>().Value = "from root";
            child.AddComponent<NameSource>();
            Assert.False(child.TryGetProperty(out string name));
            Assert.True(child.TryGetPropertyInParent(out name));
            Assert.Equal("from root", name);
            Assert.True(child.TryGetProperty(out Transform t) && t == child.transform);
            Assert.Equal("from root", root.GetComponent<NameSource>().Property<string>());
        }

        [Fact]
        public void PoolWarmsClaimsAndTakesBackObjects()
        {
            Func<Transform> make = Make;
            pool.Warm(make, 2);
            var target = new GameObject("target").transform;
            var shot = pool.Claim(make, target, new Vector3(1f, 2f, 3f));
            Assert.Equal(2, built);
            Assert.Same(target, shot.parent);
            Assert.True(shot.gameObject.activeSelf);
            Assert.Equal(new Vector3(1f, 2f, 3f), shot.position);
            pool.Release(shot);
            Assert.False(shot.gameObject.activeSelf);
            Assert.Same(pool.transform, shot.parent);
            pool.Warm(make, 2);
            Assert.Equal(2, built);
        }

        [Fact]
        public void GameplayDestroyReturnsPooledChildrenThenDestroysTheObject()
        {
            var ship = new GameObject("ship");
            var listener = ship.AddComponent<DestroyListener>();
            var shot = pool.Claim(Make, ship.transform, Vector3.zero);
            ship.GameplayDestroy();
            Assert.True(listener.Notified);
            EngineLoop.RunFrame();
            Assert.True(ship == null);
            Assert.Same(shot, pool.Claim(Make, null, Vector3.zero));
            Assert.Equal(1, built);
        }

        [Fact]
        public void GameplayDestroyOfAPooledObjectKeepsItForReuse()
        {
            var shot = pool.Claim(Make, null, Vector3.zero);
            shot.gameObject.GameplayDestroy();
            EngineLoop.RunFrame();
            Assert.False(shot == null);
            Assert.Same(shot, pool.Claim(Make, null, Vector3.zero));
        }

        [Fact]
        public void ListPoolHandsReleasedListsBackOutClearedAndGrown()
        {
            var list = SwitchBladeListPool<NameSource>.Claim();
            list.Add(null);
            SwitchBladeListPool<NameSource>.Release(list);
            var again = SwitchBladeListPool<NameSource>.Claim(64);
            Assert.Same(list, again);
            Assert.Empty(again);
            Assert.True(again.Capacity >= 64);
        }
    }
}
