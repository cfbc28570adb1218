// Stands in for Xamarin.CommunityToolkit's XAML namespace (package Xamarin.CommunityToolkit, not served):
// the pages write xmlns:xct="http://xamarin.com/schemas/2020/toolkit".
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.UI.Views")]
