/*
 * Declares one method that triggers the action for a given notification.
 */
using Cyvolin.Models;

namespace Cyvolin.Services
{
	public interface INotificationActionService 
	{
		void TriggerAction(FSMNotification_Mobile notification);
	}
}
