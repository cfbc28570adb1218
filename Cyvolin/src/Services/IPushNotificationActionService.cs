/*
 * Extends notification actions with an event raised with the notification as its argument.
 */
using System;
using Cyvolin.Models;

namespace Cyvolin.Services
{
	public interface IPushNotificationActionService : INotificationActionService
    {
        event EventHandler<FSMNotification_Mobile> ActionTriggered;
    }
	
}
