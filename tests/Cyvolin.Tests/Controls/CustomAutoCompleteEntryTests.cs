/*
 * Drives the auto-complete picker built over three fruits that show their Name. Typing into its
 * search entry filters the list. Picking an item or completing the entry sends a value back to the
 * caller through GoBackAsync. Display members that cannot be read are also tried. The constructor
 * builds the control through OnMain and looks up its inner entry and list by their XAML names, so
 * each test works those inner views directly.
 */
using System.Collections;
using System.Linq;
using System.Threading.Tasks;
using Cyvolin.Tests.Services;
using JalteTo.Mobile.Controls;
using JalteTo.Mobile.Core.Base;
using JalteTo.Mobile.Core.Models.Base;
using Phone;
using Xamarin.Forms;
using Xunit;

namespace Cyvolin.Tests.Controls
{
    [Collection("Controls")]
    public class CustomAutoCompleteEntryTests : PhoneTest
    {
        public class Fruit : BaseModel
        {
            public string Name { get; set; }
        }

        /// <summary>
        /// Passes null to the base in place of any service. GoBackAsync is overridden to record
        /// what the control hands back, so the tests can read it instead of navigating.
        /// </summary>
        class CallerViewModel : ViewModelBase
        {
            public object Returned;
            public bool WentBack;

            public CallerViewModel() : base(null) { }

            public override Task GoBackAsync(object parameter = null)
            {
                Returned = parameter;
                WentBack = true;
                return Task.CompletedTask;
            }
        }

        readonly Fruit apple = new Fruit { Name = "Apple" }, grape = new Fruit { Name = "Grape" }, pineapple = new Fruit { Name = "Pineapple" };
        readonly CallerViewModel caller = new CallerViewModel();
        readonly CustomAutoCompleteEntry control;
        readonly CustomEntry search;
        readonly CollectionView list;

        public CustomAutoCompleteEntryTests()
        {
            control = OnMain(() => new CustomAutoCompleteEntry(caller, new[] { apple, grape, pineapple }, nameof(Fruit.Name)));
            search = control.FindByName<CustomEntry>("txtSearch");
            list = control.FindByName<CollectionView>("collectionView");
        }

        /// <summary>
        /// "APP" gives Apple and Pineapple, so matching ignores case and finds the text anywhere in
        /// the name, and the order of the source is kept. Blank text "  " gives all three fruits,
        /// so a search that is only whitespace filters nothing.
        /// </summary>
        [Theory]
        [InlineData("APP", "Apple,Pineapple")]
        [InlineData("  ", "Apple,Grape,Pineapple")]
        public void Search_text_filters_the_list(string text, string shown)
        {
            search.Text = text;

            Assert.Equal(shown, string.Join(",", ((IEnumerable)list.ItemsSource).Cast<Fruit>().Select(f => f.Name)));
        }

        /// <summary>
        /// Each case is a member that cannot give a string for every item: Name on a fruit whose
        /// Name is null, a property that Fruit lacks, and no path at all.
        /// </summary>
        [Theory]
        [InlineData(nameof(Fruit.Name))] // the second fruit has no name
        [InlineData("Colour")]
        [InlineData(null)]
        public void A_display_member_that_cannot_be_read_does_not_end_the_app(string displayMemberPath)
        {
            // Takes the count of errors the phone loop has recorded so far. Building the control
            // must add none.
            int errors = Host.Loop.Errors.Count;

            OnMain(() => new CustomAutoCompleteEntry(caller, new[] { apple, new Fruit() }, displayMemberPath));

            Assert.Equal(errors, Host.Loop.Errors.Count);
        }

        [Fact]
        public void Picking_an_item_returns_it_to_the_caller()
        {
            // Sets the selection on the main thread, as a tap would. Assert.Same then requires the
            // picked object itself to go back, not its name.
            OnMain(() => list.SelectedItem = grape);

            Assert.True(caller.WentBack);
            Assert.Same(grape, caller.Returned);
        }

        /// <summary>
        /// " apple " matches Apple after trimming and ignoring case, so the Fruit goes back. "kiwi"
        /// matches nothing, so the typed string goes back. Null text goes back as "".
        /// </summary>
        [Theory]
        [InlineData(" apple ", "Apple")]
        [InlineData("kiwi", "kiwi")]
        [InlineData(null, "")]
        public void Completing_returns_the_matching_item_or_else_the_typed_text(string typed, string returned)
        {
            search.Text = typed;
            OnMain(search.SendCompleted);

            Assert.True(caller.WentBack);
            Assert.Equal(returned, caller.Returned is Fruit f ? f.Name : caller.Returned);
        }
    }
}
