using System.Linq;
using System.Threading.Tasks;
using JalteTo.Mobile.Controls;
using JalteTo.Mobile.Core.Base;
using JalteTo.Mobile.Core.Models.Base;
using Xamarin.Forms;

namespace ControlsExample
{
    public class Fruit : BaseModel
    {
        public string Name { get; set; }
    }

    /// <summary>The page's view model; the autocomplete entry hands its pick back through GoBackAsync.</summary>
    public class ControlsViewModel : ViewModelBase
    {
        string _picked;
        public string Picked
        {
            get => _picked;
            set
            {
                _picked = value;
                OnPropertyChanged();
            }
        }

        public ControlsViewModel() : base(null)
        {
        }

        /// <summary>A picked or fully typed item, else the typed text.</summary>
        public override Task GoBackAsync(object parameter = null)
        {
            Picked = parameter is Fruit fruit ? fruit.Name : parameter?.ToString();
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// A CustomAutoCompleteEntry over a few fruits (type to filter, pick one), a CustomViewCell whose
    /// prompt sets its text, and a CustomSignaturePad with clear and save.
    /// </summary>
    public class ControlsPage : ContentPage
    {
        public ControlsPage()
        {
            var viewModel = new ControlsViewModel();
            BindingContext = viewModel;
            Title = "Controls";

            var fruits = new[] { "Apple", "Grape", "Pineapple", "Mango" }.Select(name => new Fruit { Name = name });
            var autoComplete = new CustomAutoCompleteEntry(viewModel, fruits, nameof(Fruit.Name));
            var picked = new Label();
            picked.SetBinding(Label.TextProperty, nameof(ControlsViewModel.Picked), stringFormat: "Picked: {0}");

            var table = new TableView { Root = new TableRoot { new TableSection("Profile") { new CustomViewCell { Label = "Nickname", Text = "Neo" } } } };

            var pad = new CustomSignaturePad { PromptText = "Sign here" };
            var clear = new Button { Text = "Clear" };
            clear.Clicked += (sender, e) => pad.Clear();
            var saved = new Label();
            var save = new Button { Text = "Save" };
            save.Clicked += async (sender, e) =>
            {
                byte[] png = await pad.GetImageByteArray();
                saved.Text = png == null ? "Nothing drawn" : $"Saved: a PNG of {png.Length} bytes";
            };

            Content = new StackLayout { Children = { autoComplete, picked, table, pad, clear, save, saved } };
        }
    }
}
