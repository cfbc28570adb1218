using System.Threading.Tasks;

namespace JalteTo.Mobile.Core.Services
{
    /// <summary>
    /// Lets code depend on IDialogService rather than on the static MessageDialog.
    /// </summary>
    public class DialogService : IDialogService
    {
        public Task ShowAlertAsync(string message, string title, string buttonLabel)
        {
            return MessageDialog.ShowAsync(message, title, buttonLabel);
        }
    }
}
