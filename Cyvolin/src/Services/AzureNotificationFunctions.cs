/*
 * Static entry points that resolve the notification installation service through ViewModelLocator
 * and register or deregister the device. The register Task method logs and rethrows, so an
 * awaiting caller sees the failure. The deregister Task method hands failures to HandleException
 * and completes normally. The async void wrappers let callers fire and forget.
 */
using JalteTo.Mobile.Core.Exceptions;
using Microsoft.AppCenter.Analytics;
using Cyvolin.ViewModels;
using System;
using System.Threading.Tasks;

namespace Cyvolin.Services
{
    public static class AzureNotificationFunctions
    {
        public static async Task RegisterAzureNotificationAsync()
        {
            try
            {
                await ViewModelLocator.Resolve<IAzureNotificationDeviceInstallationService>().RegisterDeviceAsync();
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Async void cannot be awaited, so the rethrown registration failure is handled here
        /// instead of escaping.
        /// </summary>
        public static async void RegisterAzureNotification()
        {
            try
            {
                await RegisterAzureNotificationAsync();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        public static async Task DeregisterAzureNotificationAsync()
        {
            try
            {
                await ViewModelLocator.Resolve<IAzureNotificationDeviceInstallationService>().DeregisterDeviceAsync();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Fire-and-forget form of deregistration; its catch mostly guards failures raised while
        /// handling the inner exception.
        /// </summary>
        public static async void DeregisterAzureNotification()
        {
            try
            {
                await DeregisterAzureNotificationAsync();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
    }
}
