/*
 * Checks how the navigation service hands data between view models. Probe view models record every
 * InitializeAsync argument in order. The probe pages get them through ViewModelLocator's
 * auto-wiring. Each test starts from a NavigationPage whose root is a ProbeView. It pushes pages
 * and modals, then goes back with a result, and checks which view model received which value. It
 * also checks that removing a back-stack page makes the result skip it. The AppServices collection
 * keeps these tests from running in parallel with others that share Application.Current and the
 * container.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cyvolin.ViewModels;
using Cyvolin.Views;
using JalteTo.Mobile.Core.Base;
using JalteTo.Mobile.Core.Services;
using Xamarin.Forms;
using Xunit;

namespace Cyvolin.ViewModels
{
    /// <summary>Records every InitializeAsync parameter.</summary>
    public class ProbeViewModel : ViewModelBase
    {
        /// <summary>
        /// Kept in arrival order: the first entry is the push parameter, and later ones are results
        /// handed down by GoBackAsync.
        /// </summary>
        public readonly List<object> Received = new List<object>();

        public ProbeViewModel(INavigationService navigationService) : base(navigationService)
        {
        }

        public override Task InitializeAsync(object navigationData)
        {
            Received.Add(navigationData);
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// A separate type so the modal page resolves its own view model, one the test can tell apart
    /// by type.
    /// </summary>
    public class ProbeModalViewModel : ProbeViewModel
    {
        public ProbeModalViewModel(INavigationService navigationService) : base(navigationService)
        {
        }
    }
}

namespace Cyvolin.Views
{
    public class ProbeView : ContentPage
    {
        /// <summary>
        /// Auto-wiring sets the page's BindingContext to its view model; the casts below rely on
        /// this.
        /// </summary>
        public ProbeView() => ViewModelLocator.SetAutoWireViewModel(this, true);
    }

    public class ProbeModalView : ContentPage
    {
        public ProbeModalView() => ViewModelLocator.SetAutoWireViewModel(this, true);
    }
}

namespace Cyvolin.Tests.Services
{
    [Collection("AppServices")]
    public class NavigationServiceTests : PhoneTest
    {
        readonly INavigationService nav;
        readonly ProbeViewModel rootViewModel;

        /// <summary>
        /// A new root page and MainPage for each test, so the stacks start with the root alone.
        /// </summary>
        public NavigationServiceTests()
        {
            var root = new ProbeView();
            Application.Current.MainPage = new NavigationPage(root);
            rootViewModel = (ProbeViewModel)root.BindingContext;
            nav = ViewModelLocator.Resolve<INavigationService>();
        }

        static Page Top => ((NavigationPage)Application.Current.MainPage).CurrentPage;
        static ProbeViewModel ViewModelOf(Page page) => (ProbeViewModel)page.BindingContext;

        [Fact]
        public async Task PushedAndModalPagesGetTheirParameter_AndGoingBackHandsTheResultDown()
        {
            await nav.NavigateToAsync<ProbeViewModel>("p1");
            var second = ViewModelOf(Top);
            Assert.Equal(new object[] { "p1" }, second.Received);
            // After one push, the previous view model is the root's.
            Assert.Same(rootViewModel, nav.PreviousPageViewModel);

            await nav.NavigateToModalAsync<ProbeModalViewModel>("m1");
            var modal = Assert.IsType<ProbeModalViewModel>(Application.Current.MainPage.Navigation.ModalStack.Single().BindingContext);
            Assert.Equal(new object[] { "m1" }, modal.Received);
            Assert.Same(second, nav.PreviousPageViewModel);

            // Closing the modal empties the modal stack. The result reaches the pushed page as its
            // second InitializeAsync argument.
            await modal.GoBackAsync("code ok");
            Assert.Empty(Application.Current.MainPage.Navigation.ModalStack);
            Assert.Equal(new object[] { "p1", "code ok" }, second.Received);

            // Going back from the pushed page delivers the decimal to the root, which had received
            // nothing before.
            await second.GoBackAsync(42m);
            Assert.Same(rootViewModel, ViewModelOf(Top));
            Assert.Equal(new object[] { 42m }, rootViewModel.Received);
        }

        [Fact]
        public async Task RemovingTheLastBackStackPageSendsTheResultPastIt()
        {
            await nav.NavigateToAsync<ProbeViewModel>("query");
            var query = ViewModelOf(Top);
            await nav.NavigateToAsync<ProbeViewModel>("scanner");
            var scanner = ViewModelOf(Top);

            // Drops the query page from behind the scanner. Going back then lands on the root,
            // which gets 100, while the query page keeps only its push parameter.
            await nav.RemoveLastFromBackStackAsync();
            await scanner.GoBackAsync(100m);

            Assert.Same(rootViewModel, ViewModelOf(Top));
            Assert.Equal(new object[] { 100m }, rootViewModel.Received);
            Assert.Equal(new object[] { "query" }, query.Received);
        }
    }
}
