using DALRARA.SwitchBlade.Util;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SmoothingTests
    {
        [Fact]
        public void SpringDampersMoveTowardAndSettleOnTheirTargets()
        {
            var position = new PositionSpringDamper { Target = new Vector3(10f, 0f, 0f), SmoothTime = 0.3f };
            var number = new NumberSpringDamper { Target = 5f, SmoothTime = 0.3f };
            var angle = new AngleSpringDamper { Current = 350f, Target = 10f, SmoothTime = 0.3f };
            position.Update(0.02f);
            Assert.InRange(position.Current.x, 0.0001f, 9.9f);
            for (int i = 0; i < 300; i++)
            {
                position.Update(1f / 60f);
                number.Update(1f / 60f);
                angle.Update(1f / 60f);
            }
            Assert.Equal(10f, position.Current.x, 2);
            Assert.Equal(5f, number.Current, 2);
            Assert.Equal(370f, angle.Current, 1);
        }

        [Fact]
        public void ZeroSmoothTimeStepsAtMostMaxSpeed()
        {
            float velocity = 0f;
            Assert.Equal(1f, SpringDamping.SmoothFloat(0f, 10f, ref velocity, 0f, 2f, 0.5f));
            Assert.Equal(2f, velocity);
            var v = Vector3.one;
            Assert.Equal(new Vector3(4f, 0f, 0f), SpringDamping.SmoothVector3(Vector3.zero, new Vector3(4f, 0f, 0f), ref v, 0f, 0f, 0f));
            Assert.Equal(Vector3.zero, v);
            // An angle steps the short way across 0/360.
            Assert.Equal(355f, SpringDamping.SmoothAngle(350f, 10f, ref velocity, 0f, 10f, 0.5f));
            Assert.Equal(10f, velocity);
        }
    }
}
