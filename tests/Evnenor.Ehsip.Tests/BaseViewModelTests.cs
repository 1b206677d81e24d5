/*
 * Checks BaseViewModel's helpers. RunSafe is handed a Task that was never started, yet the test
 * finishes, so RunSafe must start it. The task's InvalidOperationException never reaches the test.
 * IsBusy is true inside a ModelBusy block and false once the block is left, even after the
 * failure.
 */
using System;
using System.Threading.Tasks;
using Evnenor.MobileCore;
using Xunit;

namespace Evnenor.Ehsip.Tests
{
    public class BaseViewModelTests
    {
        class LoadingViewModel : BaseViewModel
        {
            public bool WasBusyInside;

            public async Task Load()
            {
                using (new ModelBusy(this))
                {
                    await RunSafe(new Task(() =>
                    {
                        WasBusyInside = IsBusy;
                        throw new InvalidOperationException("server down");
                    }));
                }
            }
        }

        [Fact]
        public async Task RunSafeStartsTheTaskAndSwallowsItsFailureAndModelBusyClearsIsBusy()
        {
            var viewModel = new LoadingViewModel();

            await viewModel.Load();

            Assert.True(viewModel.WasBusyInside);
            Assert.False(viewModel.IsBusy);
        }
    }
}
