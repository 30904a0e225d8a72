using System;
using System.Globalization;
using UnityEngine;

namespace TerraScape.Utilities
{
    [Serializable]
    public class Timestamp
    {
        public const string dateParseFormat = "yyyy-MM-dd";
        public const string dateTimeParseFormat = "yyyy-MM-dd HH-mm-ss";
        public const string datetimeMediumLocaId = "datetime_medium";
        public const string datetimeLongLocaId = "datetime_long";

        [SerializeField] public string dateTimeString;

        public Timestamp() : this(DateTime.Now)
        {
        }

        public Timestamp(DateTime dateTime)
        {
            dateTimeString = dateTime.ToString(dateTimeParseFormat, CultureInfo.InvariantCulture);
        }

        public DateTime dateTime
        {
            get
            {
                DateTime parsed;
                if (DateTime.TryParseExact(dateTimeString, dateTimeParseFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed))
                {
                    return parsed;
                }
                return DateTime.MinValue;
            }
        }

        public override bool Equals(object obj)
        {
            Timestamp other = obj as Timestamp;
            return other != null && dateTimeString == other.dateTimeString;
        }

        public override int GetHashCode()
        {
            return dateTimeString != null ? dateTimeString.GetHashCode() : 0;
        }

        public override string ToString()
        {
            return dateTimeString;
        }
    }
}
