using Xamarin.Forms;

namespace JalteTo.Mobile.Controls
{
    /// <summary>
    /// The library's entry; Text, Placeholder, ReturnType, ReturnCommand, IsPassword, MaxLength
    /// and Keyboard come from Entry.
    /// </summary>
    public class CustomEntry : Entry
    {
    }
}
