using Xamarin.Forms;

namespace JalteTo.Mobile.Core.Base
{
    /// <summary>
    /// Base of the app's shell.
    /// </summary>
    public class BaseShell : Shell
    {
    }
}
