/*
 * Static helpers used across the app: great-circle distance, culture-tolerant number parsing and
 * rounding, and connectivity checks that can show a dialog. Others provide App Center analytics
 * properties and events, year, month and day lists for pickers, and camera and storage-read
 * permission flows. Most methods that can fail log through ExceptionHandler.LogException and
 * rethrow. The parsers and RemoveWhiteSpaces return a fallback value instead, and the permission
 * methods report through HandleException and return Unknown. GenerateAnalyticsProperties is shared
 * with ExceptionHandler's crash reporting, so its device ID and version lookups also run whenever
 * an exception is logged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Resources;
using JalteTo.Mobile.Core.Services;
using Microsoft.AppCenter.Analytics;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace JalteTo.Mobile.Core.Helpers
{
    public static class Functions
    {
        /// <summary>
        ///  Returns the distance between two points with known its latitudes and longitute
        /// </summary>
        /// <param name="lat1">Point 1 latitude</param>
        /// <param name="lon1">Point 1 longitute</param>
        /// <param name="lat2">Point 2 latitude</param>
        /// <param name="lon2">Point 2 longitute</param>
        /// <param name="unit">Mile, Kilometer, Meter</param>
        /// <returns>Returns a double value of distance</returns>
        public static double Distance(double lat1, double lon1, double lat2, double lon2, CoreEnumerations.DistanceUnit unit)
        {
            // Spherical law of cosines: the central angle in degrees times 60 gives nautical
            // miles, and 1.1515 converts those to statute miles. Two equator points one degree of
            // longitude apart give 1 degree, so 60 * 1.1515 = 69.09 miles, about 111.19 km or
            // 111190 m.
            var theta = lon1 - lon2;
            var dist = Math.Sin(deg2rad(lat1)) *
                Math.Sin(deg2rad(lat2)) +
                Math.Cos(deg2rad(lat1)) *
                Math.Cos(deg2rad(lat2)) *
                Math.Cos(deg2rad(theta));
            // For identical or opposite points, rounding can push dist just past 1 or -1, so it
            // is kept within Math.Acos's range.
            dist = Math.Acos(Math.Max(-1, Math.Min(1, dist)));
            dist = rad2deg(dist);
            dist = dist * 60 * 1.1515;
            // Any unit other than Kilometer or Meter leaves the result in miles.
            if (unit == CoreEnumerations.DistanceUnit.Kilometer)
                dist = dist * 1.609344;
            else if (unit == CoreEnumerations.DistanceUnit.Meter)
                dist = dist * 1.609344 * 1000;
            return dist;
        }

        /// <summary>
        /// Returns the platform app version string from Xamarin.Essentials AppInfo; failures are
        /// logged and rethrown.
        /// </summary>
        public static string GetApplicationVersion()
        {
            try
            {
                return AppInfo.VersionString;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Degree and radian conversions used only by Distance.
        /// </summary>
        private static double deg2rad(double deg)
        {
            return deg * Math.PI / 180.0;
        }

        private static double rad2deg(double rad)
        {
            return rad / Math.PI * 180.0;
        }

        public static byte[] ConvertToByteArray(Stream stream)
        {
            try
            {
                // Copies from the stream's current position to its end; the caller's stream is
                // neither rewound nor disposed, only the MemoryStream is.
                using (var memoryStream = new MemoryStream())
                {
                    stream.CopyTo(memoryStream);
                    return memoryStream.ToArray();
                }
            }
            catch (Exception ex)
            {
                // Unlike most helpers here, failures are rethrown without being logged.
                throw ex;
            }
        }

        public static bool IsInternetAvailable(bool displayMessage = true)
        {
            try
            {
                var isInternetAvailable = false;
                var networkAccess = Connectivity.NetworkAccess;

                // Only full Internet access counts; ConstrainedInternet, Local and None all report
                // false.
                if (networkAccess == NetworkAccess.Internet)
                    isInternetAvailable = true;

                if (!isInternetAvailable && displayMessage)
                {
                    // Message dialog
                    MessageDialog.Show(AppResources.MSG_NetworkUnavailable, AppResources.MSG_NetworkUnavailable_Title, @"OK");
                }
                return isInternetAvailable;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public static async Task<bool> IsInternetAvailableAsync(bool displayMessage = true)
        {
            try
            {
                var isInternetAvailable = false;
                var networkAccess = Connectivity.NetworkAccess;

                if (networkAccess == NetworkAccess.Internet)
                    isInternetAvailable = true;

                // The dialog is awaited, so the false result comes back only after the ShowAsync
                // task completes.
                if (!isInternetAvailable && displayMessage)
                {
                    // Message dialog
                    await MessageDialog.ShowAsync(AppResources.MSG_NetworkUnavailable, AppResources.MSG_NetworkUnavailable_Title, @"OK");
                }
                return isInternetAvailable;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary> 
        /// convert string to decimal
        /// </summary>
        public static decimal ToDecimal(string value, int? decimalPlaces = null)
        {
            try
            {
                var dec = decimal.Zero;
                // Whitespace-only input returns zero. Null input throws here and the outer catch
                // turns it into zero, as it does for strings neither culture can parse.
                if (value.Trim() == string.Empty)
                {
                    return decimal.Zero;
                }
                
                // first try with the current culture
                try
                {
                    // The invariant fallback runs only when the current-culture parse throws, so
                    // text the current culture accepts is never reread with invariant rules.
                    dec = decimal.Parse(value, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.CurrentCulture);
                }
                catch (Exception)
                {
                    dec = decimal.Parse(value, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture);
                }

                // Rounding is applied only when decimalPlaces is given; otherwise the parsed value
                // keeps all its digits.
                if (decimalPlaces != null)
                    dec = ToDecimal(dec, decimalPlaces.Value);

                return dec;
            }
            catch
            {
                return decimal.Zero;
            }
        }

        /// <summary>
        /// Convert the decimal value up to the indicated limit
        /// </summary>
        /// <param name="value"></param>
        /// <param name="decimals"></param>
        /// <returns></returns>
        public static decimal ToDecimal(decimal value, int decimals)
        {
            // ToDecimal(1.005m, 2) returns 1.01, because decimal holds 1.005 exactly and the
            // midpoint goes away from zero; banker's rounding would give 1.00.
            return Math.Round(value, decimals, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Truncates to the given number of decimal places: with decimals = 2 the factor is 100, so
        /// 1.269 becomes Truncate(126.9) / 100 = 1.26. Zero or negative decimals truncate to a whole
        /// number.
        /// </summary>
        public static decimal ToDecimalFloor(decimal value, decimal decimals)
        {
            decimal val;
            // Truncation is toward zero, so -1.269 with 2 places becomes -1.26, not -1.27.
            if (decimals > decimal.Zero)
                val = Math.Truncate(value * (decimal)Math.Pow(10, (double)decimals)) / (decimal)Math.Pow(10, (double)decimals);
            else
                val = Math.Truncate(value);
        
            return val;
        }

        public static int ToInt(string value)
        {
            try
            {
                // Same empty, null and two-culture rules as ToDecimal(string); any failure returns
                // 0, so callers cannot tell a parsed 0 from bad input.
                if (value.Trim() == string.Empty)
                {
                    return 0;
                }
                // first try with the current culture
                try
                {
                    return int.Parse(value, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.CurrentCulture);
                }
                catch (Exception)
                {
                    return int.Parse(value, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            catch
            {
                return 0;
            }
        }

        public static string RemoveWhiteSpaces(string value)
        {
            try
            {
                // \s matches tabs and line breaks as well as spaces, so every run of them is
                // removed; null input makes Regex.Replace throw and is returned as null.
                return System.Text.RegularExpressions.Regex.Replace(value, @"\s+", "");
            }
            catch
            {
                return value;
            }
        }

        public static string GetDeviceUniqueId()
        {
            try
            {
                // Device identifier from the DeviceInfo plugin; failures are logged and rethrown,
                // and GenerateAnalyticsProperties absorbs them.
                return Plugin.DeviceInfo.CrossDeviceInfo.Current.Id;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public static System.Collections.Generic.Dictionary<string, string> GenerateAnalyticsProperties()
        {
            var dictionary = new System.Collections.Generic.Dictionary<string, string>();
            try
            {
                // The whole dictionary is built before assignment, so if either lookup throws, the
                // empty dictionary created above is returned rather than a partial one.
                dictionary = new System.Collections.Generic.Dictionary<string, string>
                {
                    { "DeviceUniqueID", GetDeviceUniqueId()},
                    { "AssemblyVersion", GetApplicationVersion()}
                };
            }
            catch (Exception)
            {
                ;
            }

            return dictionary;
        }

        /// <summary>
        /// Every event carries the device ID and app version properties, plus any extra ones passed
        /// in; all failures are swallowed, so tracking never interrupts the caller.
        /// </summary>
        public static void Analytics_TrackEvent(string EventName, System.Collections.Generic.Dictionary<string, string> additionalProperties = null)
        {
            try
            {
                var allProperties = GenerateAnalyticsProperties();
                // Add throws on a key already present, such as DeviceUniqueID; the catch below
                // swallows it and the event is not sent.
                if (additionalProperties != null && additionalProperties.Count() > 0)
                {
                    foreach (var item in additionalProperties)
                        allProperties.Add(item.Key, item.Value);
                }


                Analytics.TrackEvent(EventName, allProperties);
            }
            catch (Exception)
            {
            }
        }

        public static List<int> GetYearsSouce(int minYear, int maxYear) 
        {
            try
            {
                var list = new List<int> { };
                // Both bounds are inclusive and the list is returned newest first: 2018 to 2020
                // gives 2020, 2019, 2018, and a minYear above maxYear gives an empty list.
                for (int year = minYear; year <= maxYear; year++)
                    list.Add(year);

                var newList = list.OrderByDescending(x => x).ToList();
                return newList;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public static List<Models.Month> GetMonthsSouce()
        {
            try
            {
                // Genitive names are the forms some cultures use after a day number; the array has
                // 13 entries and only the first 12 are read.
                var cultureMonths = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.MonthGenitiveNames;
                var cultureMonthNames = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.MonthNames;
                
                var list = new List<Models.Month>
                {
                    new Models.Month
                    {
                        // IDs run from 1 to 12 so they match DateTime month numbers, each taken
                        // from the name at index ID - 1.
                        ID = 1,
                        Description = cultureMonths[0]
                    },
                    new Models.Month
                    {
                        ID = 2,
                        Description = cultureMonths[1]
                    },
                    new Models.Month
                    {
                        ID = 3,
                        Description = cultureMonths[2]
                    },
                    new Models.Month
                    {
                        ID = 4,
                        Description = cultureMonths[3]
                    },
                    new Models.Month
                    {
                        ID = 5,
                        Description = cultureMonths[4]
                    },
                    new Models.Month
                    {
                        ID = 6,
                        Description = cultureMonths[5]
                    },
                    new Models.Month
                    {
                        ID = 7,
                        Description = cultureMonths[6]
                    },
                    new Models.Month
                    {
                        ID = 8,
                        Description = cultureMonths[7]
                    },
                    new Models.Month
                    {
                        ID = 9,
                        Description = cultureMonths[8]
                    },
                    new Models.Month
                    {
                        ID = 10,
                        Description = cultureMonths[9]
                    },
                    new Models.Month
                    {
                        ID = 11,
                        Description = cultureMonths[10]
                    },
                    new Models.Month
                    {
                        ID = 12,
                        Description = cultureMonths[11]
                    },
                };
                return list;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }

        }

        /// <summary>
        /// Returns the day numbers from 1 to the month's length, for example 1 to 30 for month 4.
        /// </summary>
        public static List<int> GetDaysSource(int month = 1, int? year = null)
        {
            try
            {
                var list = new List<int> { };
                // A null year falls back to 2020, a leap year, so February lists 29 days when no
                // year is chosen.
                if (year == null)
                    year = 2020;

                // A month outside 1 to 12 makes DaysInMonth throw, which is logged and rethrown.
                var days = DateTime.DaysInMonth(year.Value, month);
                for (int day = 1; day <= days; day++)
                    list.Add(day);
                return list;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Camera permission flow. An already granted status returns at once. A denial on iOS shows
        /// how to enable the permission in settings and returns Denied without asking again.
        /// Otherwise an optional rationale dialog is shown and then the system prompt decides the
        /// result.
        /// </summary>
        public static async Task<PermissionStatus> CheckAndRequestCameraPermission()
        {
            try
            {
                var status = await Permissions.CheckStatusAsync<Permissions.Camera>();
                if (status == PermissionStatus.Granted)
                    return status;

                if (status == PermissionStatus.Denied && DeviceInfo.Platform == DevicePlatform.iOS)
                {
                    // Prompt the user to turn on in settings
                    // On iOS once a permission has been denied it may not be requested again from the application
                    await MessageDialog.ShowAsync(Translator.Translate("CameraPermissionDenied"), Translator.Translate("CameraPermission"), @"OK");
                    return status;
                }

                // The explanation is shown before the system prompt, so the user reads why before
                // deciding.
                if (Permissions.ShouldShowRationale<Permissions.Camera>())
                {
                    // Prompt the user with additional information as to why the permission is needed
                    await MessageDialog.ShowAsync(Translator.Translate("CameraPermissionPrompt"), Translator.Translate("CameraPermission"), @"OK");
                }

                // The status after the system prompt is returned as is, including Denied.
                status = await Permissions.RequestAsync<Permissions.Camera>();
                return status;
            }
            catch (Exception ex)
            {
                // Any failure is reported through HandleException and mapped to Unknown, so
                // callers never see an exception.
                ExceptionHandler.HandleException(ex);
                return PermissionStatus.Unknown;
            }

        }

        /// <summary>
        /// Same flow as the camera check, using the StorageRead permission and its own translation
        /// keys.
        /// </summary>
        public static async Task<PermissionStatus> CheckAndRequestStorageReadPermission()
        {
            try
            {
                var status = await Permissions.CheckStatusAsync<Permissions.StorageRead>();
                if (status == PermissionStatus.Granted)
                    return status;

                if (status == PermissionStatus.Denied && DeviceInfo.Platform == DevicePlatform.iOS)
                {
                    // Prompt the user to turn on in settings
                    // On iOS once a permission has been denied it may not be requested again from the application
                    await MessageDialog.ShowAsync(Translator.Translate("StorageReadPermissionDenied"), Translator.Translate("StorageReadPermission"), @"OK");
                    return status;
                }

                if (Permissions.ShouldShowRationale<Permissions.StorageRead>())
                {
                    // Prompt the user with additional information as to why the permission is needed
                    await MessageDialog.ShowAsync(Translator.Translate("StorageReadPermissionPrompt"), Translator.Translate("StorageReadPermission"), @"OK");
                }

                status = await Permissions.RequestAsync<Permissions.StorageRead>();
                return status;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
                return PermissionStatus.Unknown;
            }

        }
    }
}
