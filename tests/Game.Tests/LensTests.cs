using DALRARA.SwitchBlade.Util.Lenses;
using Xunit;

namespace Game.Tests
{
    public class LensTests
    {
        [Fact]
        public void StateHoldsWhileAnyLensIsUnfinishedAndChangesAreNotified()
        {
            var manager = new BooleanLensManager();
            int changes = 0;
            manager.OnLensesChanged += () => changes++;
            BooleanLens a = manager.CreateLens();
            BooleanLens b = manager.CreateLens();
            a.Finish();
            Assert.True(manager.AnyLensesExist());
            b.Finish();
            Assert.False(manager.AnyLensesExist());
            Assert.Equal(4, changes);
        }

        [Fact]
        public void BatchedUpdatesReportOnceWhenDisposed()
        {
            var manager = new LensManager<Lens>();
            int changes = 0;
            manager.OnLensesChanged += () => changes++;
            using (manager.BatchUpdates())
            {
                manager.CreateLens();
                manager.CreateLens().Finish();
                Assert.Equal(0, changes);
            }
            Assert.Equal(1, changes);
            Assert.Single(manager.TypedLenses);
        }

        [Fact]
        public void MutableLensValuesMultiplyUntilTheirLensFinishes()
        {
            var manager = new LensManager<MutableLens<float>, float>(1f);
            var half = manager.CreateLens();
            half.SetData(0.5f);
            manager.CreateLens().SetData(4f);
            manager.CreateLens();
            Assert.Equal(2f, manager.MultiplyLensValues());
            half.Finish();
            Assert.Equal(4f, manager.MultiplyLensValues());
        }
    }
}
