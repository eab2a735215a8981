using System;
using System.Collections.Generic;
using DALRARA.SwitchBlade.Util.Promise;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class PromiseTests
    {
        public class CoroutineHost : MonoBehaviour { }

        [Fact]
        public void ThenChainsResultsIntoTheNextPromise()
        {
            var first = new Deferred<int>();
            string got = null;
            first.Then(n => { var next = new Deferred<string>(); next.Resolve("#" + n); return next; }).Done(s => got = s);
            Assert.Null(got);
            first.Resolve(3);
            Assert.Equal("#3", got);
        }

        [Fact]
        public void RejectRunsFailAndAlwaysButNotDoneAndSettlesOnce()
        {
            var d = new Deferred<int>();
            var log = new List<string>();
            d.Done(n => log.Add("done")).Fail(e => log.Add(e.Message)).Always(() => log.Add("always"));
            d.Reject(new Exception("boom"));
            Assert.Equal(new[] { "boom", "always" }, log);
            Assert.True(d.IsRejected());
            Assert.Throws<InvalidOperationException>(() => d.Resolve(1));
        }

        [Fact]
        public void CallbacksAddedAfterSettlingRunAtOnce()
        {
            var resolved = new Deferred();
            resolved.Resolve();
            var rejected = new Deferred();
            rejected.Reject(new Exception("late"));
            var log = new List<string>();
            resolved.Done(() => log.Add("done")).Fail(e => log.Add("fail")).Always(() => log.Add("always"));
            rejected.Done(() => log.Add("done")).Fail(e => log.Add(e.Message)).Always(() => log.Add("always"));
            Assert.Equal(new[] { "done", "always", "late", "always" }, log);
        }

        [Fact]
        public void RejectionSkipsTheNextStepOfAChain()
        {
            var d = new Deferred();
            bool nextBuilt = false;
            Exception got = null;
            d.Then(() => { nextBuilt = true; return new Deferred(); }).Fail(e => got = e);
            d.Reject(new Exception("no"));
            Assert.False(nextBuilt);
            Assert.Equal("no", got.Message);
        }

        [Fact]
        public void ResolveOrRejectWithForwardsTheOutcome()
        {
            var source = new Deferred<string>();
            var target = new Deferred<string>();
            target.ResolveOrRejectWith(source);
            source.Resolve("ok");
            var failing = new Deferred();
            var follower = new Deferred();
            follower.ResolveOrRejectWith(failing);
            failing.Reject(new Exception("bad"));
            Assert.Equal("ok", target.Result);
            Assert.Equal("bad", follower.Error.Message);
        }

        [Fact]
        public void WhenWaitsForAllAndRejectsIfAnyFails()
        {
            var a = new Deferred();
            var b = new Deferred();
            var all = Deferred.When(a, b);
            a.Resolve();
            Assert.True(all.IsPending());
            b.Reject(new Exception("b failed"));
            Assert.Equal("b failed", all.Error.Message);
            Assert.True(Deferred.When().IsResolved());
        }

        [Fact]
        public void TimeoutRejectsOnlyAPromiseStillPendingWhenTimeRunsOut()
        {
            EngineLoop.Reset();
            var host = new GameObject("host").AddComponent<CoroutineHost>();
            var pending = new Deferred();
            var settled = new Deferred();
            host.StartCoroutine(pending.Timeout(1f));
            host.StartCoroutine(settled.Timeout(1f));
            settled.Resolve();
            EngineLoop.RunFrames(5, 0.1f);
            Assert.True(pending.IsPending());
            EngineLoop.RunFrames(6, 0.1f);
            Assert.Equal("timed out", pending.Error.Message);
            Assert.True(settled.IsResolved());
        }
    }
}
