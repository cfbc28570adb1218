using Cyvolin.Services;
using Cyvolin.ViewModels;
using JalteTo.Mobile.Core.Services;
using Xunit;

namespace Cyvolin.Tests.Services
{
    [Collection("AppServices")]
    public class ViewModelLocatorTests
    {
        [Fact]
        public void ServicesAndSingletonViewModelsAreShared_DetailViewModelsAreNew()
        {
            Assert.Same(ViewModelLocator.Resolve<IRequestProvider>(), ViewModelLocator.Resolve<IRequestProvider>());
            Assert.Same(ViewModelLocator.Resolve<ImageViewModel>(), ViewModelLocator.Resolve<ImageViewModel>());
            Assert.NotSame(ViewModelLocator.Resolve<EventDetailViewModel>(), ViewModelLocator.Resolve<EventDetailViewModel>());

            // A class never registered is built with the registered services.
            Assert.Same(ViewModelLocator.Resolve<IRequestProvider>(), ViewModelLocator.Resolve<BeautyTipService>()._requestProvider);
        }

        [Fact]
        public void CleanupDropsACachedSingleton()
        {
            var before = ViewModelLocator.Resolve<AboutViewModel>();
            ViewModelLocator.Cleanup(typeof(AboutViewModel), true);
            Assert.NotSame(before, ViewModelLocator.Resolve<AboutViewModel>());
        }
    }
}
