/*
 * Dispatches a push notification to every subscriber of ActionTriggered. TriggerAction calls each
 * handler in turn, collects their exceptions, and throws them together as one AggregateException
 * after all handlers have run. The event starts with a built-in handler that navigates to
 * NotificationDetailViewModel, passing the notification's FSMNotificationID. The assembly
 * attribute registers this class with the Xamarin.Forms DependencyService.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Cyvolin.Models;
using Cyvolin.Services;
using Xamarin.Forms;
using JalteTo.Mobile.Core.Services;
using Cyvolin.ViewModels;
using JalteTo.Mobile.Core.Exceptions;

[assembly: Dependency(typeof(PushNotificationActionService))]
namespace Cyvolin.Services
{
    public class PushNotificationActionService : IPushNotificationActionService, INotificationActionService
    {
        public void TriggerAction(FSMNotification_Mobile notification)
        {
            List<Exception> exceptions = new List<Exception>();

            var delegates = ActionTriggered?.GetInvocationList();

            foreach (var item in delegates)
            {
                try
                {
                    // DynamicInvoke wraps any exception thrown by a handler in a
                    // TargetInvocationException, so the aggregate holds those wrappers rather than
                    // the original exceptions.
                    item.DynamicInvoke(this, notification);
                }
                catch (Exception ex)
                {
                    exceptions.Add(ex);
                }
            }

            if (exceptions.Any())
                throw new AggregateException(exceptions);
        }

        public event EventHandler<FSMNotification_Mobile> ActionTriggered = (sender, notification) =>
        {
            try
            {
                var navigationService = ViewModelLocator.Resolve<INavigationService>();
                navigationService.NavigateToAsync<NotificationDetailViewModel>(notification.FSMNotificationID);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        };
    }
}
