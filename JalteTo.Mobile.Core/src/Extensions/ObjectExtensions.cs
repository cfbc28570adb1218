/*
 * Extension helpers for strings, dates, BaseModel lists keyed by GUID, cyclic enum stepping and
 * name initials.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Models.Base;

namespace JalteTo.Mobile.Core.Extensions
{
    public static class ObjectExtensions
    {
        public static string EmptyIfNull(this string str)
        {
            if (str == null)
                return string.Empty;
            else
                return str;
        }

        /// <summary>
        /// Drops the time of day and zero-pads month and day.
        /// </summary>
        public static string ToHttpParameterDate(this DateTime date)
        {
            return date.ToString("yyyy-MM-dd");
        }

        /// <summary>
        /// Ersetzt das Objekt in der Liste, wenn das Objekt / Guid bereits vorhanden ist. Wenn nicht, wird das Objekt der Liste hinzugefügt.
        /// Gibt true/false zurück, je nachdem ob das Objekt hinzugefügt oder nur aktualisiert wurde
        /// </summary>
        public static bool AddOrReplace<T>(this IList<T> collection, T newObject) where T : BaseModel
        {
            try
            {
                // Only the first item with the same GUID is replaced; removing and inserting at
                // the same index keeps the item's position in the list.
                T existingObj = collection.Where(x => x.GUID == newObject.GUID).FirstOrDefault();
                if (existingObj == null)
                {
                    collection.Add(newObject);
                    return false;
                }
                else
                {
                    int index = collection.IndexOf(existingObj);
                    collection.RemoveAt(index);
                    collection.Insert(index, newObject); return true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Sucht Objekt über Guid und entfernt es aus der Liste
        /// </summary>
        public static void Remove<T>(this IList<T> collection, Guid key) where T : BaseModel
        {
            // With no matching GUID, obj is null and that null is passed to Remove.
            T obj = collection.Where(x => x.GUID == key).FirstOrDefault();
            collection.Remove(obj);
        }

        /// <summary>
        /// Steps to the next value in Enum.GetValues order and wraps around. For an enum A, B, C,
        /// Next(C) finds index 2 and j becomes 3, which equals Length, so A is returned.
        /// </summary>
        public static T Next<T>(this T src) where T : struct
        {
            if (!typeof(T).IsEnum) throw new ArgumentException(String.Format("Argument {0} is not an Enum", typeof(T).FullName));

            T[] Arr = (T[])System.Enum.GetValues(src.GetType());
            int j = Array.IndexOf<T>(Arr, src) + 1;
            return (Arr.Length == j) ? Arr[0] : Arr[j];
        }

        /// <summary>
        /// Mirror of Next: Previous(A) gives j = -1, so the last value, C, is returned.
        /// </summary>
        public static T Previous<T>(this T src) where T : struct
        {
            if (!typeof(T).IsEnum) throw new ArgumentException(String.Format("Argument {0} is not an Enum", typeof(T).FullName));

            T[] Arr = (T[])System.Enum.GetValues(src.GetType());
            int j = Array.IndexOf<T>(Arr, src) - 1;
            return (j < 0) ? Arr[Arr.Length - 1] : Arr[j];
        }

        /// <summary>
        /// Takes the upper-cased first letter of each word, splitting on commas and spaces, capped
        /// at maxCharacters: "doe, john smith" gives DJS, or DJ with a maximum of 2. Null text
        /// throws inside the try and yields X; empty text yields an empty string.
        /// </summary>
        public static string GetInitials(this string text, int? maxCharacters = null)
        {
            try
            {
                var words = text.Split(new string[] { ",", " " }, StringSplitOptions.RemoveEmptyEntries);
                var result = "";
                int wordCount = words.Count();

                if (maxCharacters != null && maxCharacters.Value < wordCount)
                    wordCount = maxCharacters.Value;

                for (int i = 0; i < wordCount; i++)
                {
                    result += words[i].Substring(0, 1).ToUpper();
                }
                return result;
            }
            catch
            {
                return "X";
            }
        }

    }
}
