/*
 * Maps a Facebook profile JSON into typed properties, then derives a gender enum and day, month
 * and year numbers from the raw text fields. Picture and Data mirror the nested picture object.
 * The birthday parts read BirthdayText as month/day/year and return null instead of throwing on
 * bad input.
 */
using JalteTo.Mobile.Core.Helpers;
using static Cyvolin.Enumerations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;


namespace Cyvolin.Models
{
    public class FacebookProfile    {

        public string Email { get; set; }
        public string Id { get; set; }
        public Picture Picture { get; set; }

        [JsonProperty("last_name")]
        public string LastName { get; set; }

        [JsonProperty("first_name")]
        public string FirstName { get; set; }

        [JsonProperty("gender")]
        public string GenderText { get; set; }

        public SystemGender SystemGender
        {
            get
            {
                // Matching is exact and case-sensitive, so null, 'Male' or any other text gives
                // Other.
                if (GenderText == "male") return SystemGender.Male;
                else if (GenderText == "female") return SystemGender.Female;
                else return SystemGender.Other;
            }
        }

        [JsonProperty("birthday")]
        public string BirthdayText { get; set; }

        public int? Birthday_Day
        {
            get
            {
                try
                {
                    if (string.IsNullOrEmpty(BirthdayText)) return null;
                    
                    // Empty segments are kept here, unlike in the month and year. So '03//1990'
                    // gives a null day, and its year lookup also gives null: with the empty part
                    // removed, it runs out of parts.
                    var items = BirthdayText.Split('/');
                    int day = 0;
                    // E.g. '03/15/1990' gives day 15. A text with no slash throws on the index,
                    // and the catch returns null.
                    if (int.TryParse(items[1], out day)) return day;
                    else return null;

                }
                catch (Exception)
                {
                    return null;
                }
            }
        }
        public int? Birthday_Month
        {
            get
            {
                try
                {
                    if (string.IsNullOrEmpty(BirthdayText)) return null;

                    var items = BirthdayText.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                    int month = 0;
                    if (int.TryParse(items[0], out month)) return month;
                    else return null;

                }
                catch (Exception)
                {
                    return null;
                }
            }
        }
        public int? Birthday_Year
        {
            get
            {
                try
                {
                    if (string.IsNullOrEmpty(BirthdayText)) return null;

                    var items = BirthdayText.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                    int year = 0;
                    // '03/15/1990' gives 1990. A year-less '03/15' has no third part and returns
                    // null.
                    if (int.TryParse(items[2], out year)) return year;
                    else return null;

                }
                catch (Exception)
                {
                    return null;
                }
            }
        }
    }
    public class Picture
    {

        public Data Data { get; set; }
    }

    public class Data
    {
        [JsonProperty("is_silhouette")]
        public bool IsSilhouette { get; set; }
        public int Height { get; set; }
        public string Url { get; set; }
        public int Width { get; set; }
    }

}
