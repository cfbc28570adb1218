/*
 * Describes an event and its media, with computed display strings that JSON serialization skips.
 * DisplayDateTimeFrom and DisplayDateTimeTo format the UTC start and end offsets, and HasGPS tells
 * whether both coordinates are present.
 */
using JalteTo.Mobile.Core.Models.Base;
using static Cyvolin.Enumerations;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Cyvolin.Models
{
    public class Event : BaseModel
    {
        public int EventID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Location { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public TimeSpan? StartTime { get; set; }
        public TimeSpan? EndTime { get; set; }

        /// <summary>
        /// The display strings below read these offsets, not StartDate or EndDate. StartTime and
        /// EndTime only decide whether a time is shown.
        /// </summary>
        public DateTimeOffset? StartDateTimeUTC { get; set; }
        public DateTimeOffset? EndDateTimeUTC { get; set; }

        public string ImageURL { get; set; }
        public string Address { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }

        [JsonIgnore]
        public string DisplayDateTimeFrom
        {
            get
            {
                if (StartDateTimeUTC != null)
                {
                    DateTimeOffset date;
                    // A start time selects the date-and-time form. The value is converted to the
                    // device's local zone and uppercased, e.g. 'SAT, MAR 09 AT 14:05' in an
                    // English culture. H gives a 24-hour hour without a leading zero.
                    if (StartTime != null)
                    {
                        date = StartDateTimeUTC.Value;
                        date = date.ToLocalTime();
                        return date.ToString("ddd, MMM dd AT H:mm").ToUpper();
                    }
                    else
                    {
                        // Without a start time, the date is formatted in the offset it carries,
                        // with no conversion to local time.
                        date = StartDateTimeUTC.Value;
                        return date.ToString("ddd, MMM dd").ToUpper();
                    }
                }
                else { return "";  }
            }
        }

        [JsonIgnore]
        public string DisplayDateTimeTo
        {
            get
            {
                if (EndDateTimeUTC != null)
                {
                    DateTimeOffset date;

                    // The end follows the same rule as the start: an end time gives the local date
                    // and time, otherwise just the date. A missing end offset gives an empty
                    // string.
                    if (EndTime != null)
                    {
                        date = EndDateTimeUTC.Value;
                        date = date.ToLocalTime();
                        return date.ToString("ddd, MMM dd AT H:mm").ToUpper();
                    }
                    else
                    {
                        date = EndDateTimeUTC.Value;
                        return date.ToString("ddd, MMM dd").ToUpper();
                    }
                }
                else { return "";  } 
            }
        }

        [JsonIgnore]
        public bool HasGPS
        {
            get
            {
                // Both coordinates must be present, and a value of 0 still counts.
                return Latitude != null && Longitude != null;
            }
        }

        public List<EventMedia> EventMedias { get; set; }

    }
    public class EventMedia : BaseModel
    {
        public int EventMediaID { get; set; }
        public bool IsDefault { get; set; }
        public string MediaURL { get; set; }
        public int SystemMediaTypeID { get; set; }
        public string Media_Description { get; set; }

        /// <summary>
        /// Cast straight from the stored ID, so an ID with no matching enum member still yields a
        /// value.
        /// </summary>
        [JsonIgnore]
        public SystemMediaType SystemMediaType { get { return (SystemMediaType)SystemMediaTypeID; } }

    }
}
