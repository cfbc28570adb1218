/*
 * Contract for asynchronously showing an alert with a message, title and button label.
 */
using System.Threading.Tasks;

namespace JalteTo.Mobile.Core.Services
{
    public interface IDialogService
    {
        Task ShowAlertAsync(string message, string title, string buttonLabel);
    }
}
