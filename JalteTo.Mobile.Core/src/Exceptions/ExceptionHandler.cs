/*
 * Central exception routing. HandleException classifies an exception, logs it unless it is a
 * network failure, and shows any toast the classification produced. LogException sends the
 * exception and, recursively, each inner exception to App Center Crashes, and fills an
 * ExceptionLog record. Both methods swallow every error of their own, so a failure while reporting
 * never reaches the caller. InitializeExceptionHandler is the single place that decides display,
 * logging, title and toast, so both entry points agree.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using JalteTo.Mobile.Core.Helpers;
using JalteTo.Mobile.Core.Resources;
using JalteTo.Mobile.Core.Services;
using Microsoft.AppCenter.Crashes;

namespace JalteTo.Mobile.Core.Exceptions
{
    public static class ExceptionHandler
    {

        public static void LogException(Exception ex)
        {
            try
            {
                bool isDisplayRequired = true;
                bool isLogRequired = true;

                string title = "";
                string message = "";
                string toast = "";

                // The initial values above only satisfy the definite-assignment rule for ref
                // arguments; InitializeExceptionHandler overwrites all five.
                InitializeExceptionHandler(ex, ref isDisplayRequired, ref isLogRequired, ref title, ref message, ref toast);

                if (isLogRequired)
                {
                    AppCenterCrashLog(ex);

                    // Recursion walks the InnerException chain and classifies each inner exception
                    // again, so a twice-wrapped exception gives three reports, outer first, and a
                    // network inner exception is skipped.
                    if (ex.InnerException != null)
                        LogException(ex.InnerException);

                    var exception = new ExceptionLog();

                    if (ex.StackTrace != null)
                        exception.StackTrace = ex.StackTrace.ToString();
                    else
                        exception.StackTrace = string.Empty;

                    exception.Message = ex.Message;
                    exception.LogDate = DateTimeOffset.Now;

                    try
                    {
                        exception.ExceptionType = ex.GetType().ToString();
                    }
                    catch
                    {
                        exception.ExceptionType = string.Empty;
                    }

                    exception.IsSynced = false;
                    exception.SyncedDate = null;
                    exception.ExtraInfo = string.Empty;
                }
            }
            catch
            {
                //Log not inserted
            }
        }

        public static void HandleException(this Exception ex)
        {
            try
            {
                bool isDisplayRequired = true;
                bool isLogRequired = true;
                string title = "";
                string message = "";
                string toast = "";

                // HandleException logs through LogException, which classifies the exception a
                // second time; the result is the same because classification depends only on the
                // exception's type.
                InitializeExceptionHandler(ex, ref isDisplayRequired, ref isLogRequired, ref title, ref message, ref toast);

                if (isLogRequired)
                    LogException(ex);

                if (isDisplayRequired)
                    MessageDialog.Show(message, title, @"OK");
                  
                // The toast is non-empty only in the connectivity case set in
                // InitializeExceptionHandler.
                if (toast.Length > 0)
                    MessageDialog.Toast(toast);
            }
            catch
            {
                //Log not inserted
            }
        }

        /// <summary>
        /// If building the device and version properties throws, the crash is still reported, just
        /// without properties.
        /// </summary>
        private static void AppCenterCrashLog(Exception ex)
        {
            try
            {
                var properties = Helpers.Functions.GenerateAnalyticsProperties();
                Crashes.TrackError(ex, properties);
            }
            catch
            {
                Crashes.TrackError(ex);
            }
        }


        private static void InitializeExceptionHandler(Exception ex, ref bool isDisplayRequired, ref bool isLogRequired, ref string title, ref string message, ref string toast)
        {
            isDisplayRequired = false;
            isLogRequired = true;
            title = AppResources.Error;
            message = string.Empty;
            toast = string.Empty;
            try
            {
                //No Internet connection
                if (ex is HttpRequestException || ex is WebException || ex is SocketException)
                {
                    // HttpRequestException, WebException and SocketException are treated as
                    // connectivity problems: no crash report, only the loading-failed toast.
                    isLogRequired = false;
                    isDisplayRequired = false;
                    toast = AppResources.TOAST_LoadingDataFailed;
                }
            }
            catch
            {
                //Log not inserted
            }
        }
    }
}
