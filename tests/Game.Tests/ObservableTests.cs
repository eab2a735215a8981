using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util;
using Xunit;

namespace Game.Tests
{
    public class ObservableTests
    {
        [Fact]
        public void ObservablesRaiseChangesOnlyWhenTheValueChanges()
        {
            var cls = new ObservableClass<string>("a");
            var st = new ObservableStruct<int>(1);
            var nullable = new ObservableNullableStruct<int>();
            int changes = 0;
            cls.OnValueChanged += () => changes++;
            st.OnValueChanged += () => changes++;
            nullable.OnValueChanged += () => changes++;
            cls.UpdateValue("a");
            st.UpdateValue(1);
            nullable.UpdateValue(null);
            Assert.Equal(0, changes);
            cls.UpdateValue(null);
            st.UpdateValue(2);
            nullable.UpdateValue(5);
            Assert.Equal(3, changes);
            Assert.False(cls.TryGetCurrentValue(out _));
            Assert.True(nullable.TryGetCurrentValue(out var n) && n == 5);
        }

        [Fact]
        public void WrapperForwardsTheWrappedObservableAndFollowsASwap()
        {
            var first = new ObservableStruct<int>(1);
            var second = new ObservableStruct<int>(7);
            var wrapper = new ObservableWrapper<int>(first);
            int changes = 0;
            wrapper.OnValueChanged += () => changes++;
            first.UpdateValue(2);
            Assert.True(wrapper.TryGetCurrentValue(out var value) && value == 2);
            wrapper.UpdateWrappedObservable(second);
            first.UpdateValue(3);
            Assert.True(wrapper.TryGetCurrentValue(out value) && value == 7);
            Assert.Equal(2, changes);
            Assert.Equal(4, new ObservableWrapperWithDefault<int>(4).Current);
        }

        [Fact]
        public void ConverterMapsValuesAndReportsFromTheMappedObservable()
        {
            var source = new ObservableStruct<int>(2);
            var text = new ObservableConverterWithDefault<string, int>("none", n => "x" + n, source);
            source.UpdateValue(3);
            Assert.Equal("x3", text.Current);
            Assert.Equal("none", new ObservableConverterWithDefault<string, int>("none", n => "x" + n).Current);

            var a = new ObservableStruct<float>(1f);
            var b = new ObservableStruct<float>(2f);
            var pick = new ObservableStruct<int>(0);
            var picked = new ObservableConverter<float, int>(i => i == 0 ? a : b, pick);
            b.UpdateValue(5f);
            Assert.True(picked.TryGetCurrentValue(out var v) && v == 1f);
            pick.UpdateValue(1);
            a.UpdateValue(9f);
            Assert.True(picked.TryGetCurrentValue(out v) && v == 5f);
            b.UpdateValue(6f);
            Assert.True(picked.TryGetCurrentValue(out v) && v == 6f);
        }

        [Fact]
        public void DescriptionManagerServesAnObservableBeforeAndAfterRegistration()
        {
            var manager = new DescriptionManager();
            var hpSeen = manager.GetObservable<int>("hp");
            var hp = new ObservableStruct<int>(10);
            manager.RegisterObservable<int>(hp, "hp");
            hp.UpdateValue(4);
            Assert.True(hpSeen.TryGetCurrentValue(out var value) && value == 4);
            Assert.False(manager.GetObservable<int>("mana").TryGetCurrentValue(out _));
            Assert.Throws<System.Exception>(() => manager.RegisterObservable<int>(new ObservableStruct<int>(1), "hp"));
        }

        [Fact]
        public void ValueDescriptionsFormatAndReportOnlyChanges()
        {
            var hp = new ValueDescription<int>(3, n => n + " HP");
            string reported = null;
            hp.OnUpdate += s => reported = s;
            Assert.False(hp.Update(3));
            Assert.True(hp.Update(5));
            IDescriptionSource source = hp;
            Assert.Equal("5 HP", reported);
            Assert.Equal("5 HP", source.Description);
            var ratio = new ValueDescription<int, int>(1, 4, (a, b) => a + "/" + b);
            ratio.Update(2, 4);
            Assert.Equal("2/4", ratio.Description);
            var name = new ValueDescription<string>(null, s => s ?? "-");
            Assert.True(name.Update("Zap"));
            Assert.Equal("Zap", name.Description);
            var names = new ValueDescription<string, string>(null, null, (a, b) => a + b);
            Assert.True(names.Update("Zap", "!"));
            Assert.Equal("Zap!", names.Description);
        }
    }
}
