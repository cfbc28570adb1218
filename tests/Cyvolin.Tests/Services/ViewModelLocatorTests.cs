/*
 * Checks that ViewModelLocator.Cleanup with true drops a cached view model, so the next Resolve
 * builds a new instance.
 */
using Cyvolin.ViewModels;
using Xunit;

namespace Cyvolin.Tests.Services
{
    [Collection("AppServices")]
    public class ViewModelLocatorTests
    {
        [Fact]
        public void CleanupDropsACachedSingleton()
        {
            var before = ViewModelLocator.Resolve<AboutViewModel>();
            ViewModelLocator.Cleanup(typeof(AboutViewModel), true);
            Assert.NotSame(before, ViewModelLocator.Resolve<AboutViewModel>());
        }
    }
}
