using System;
using System.Globalization;
using System.Linq;

namespace G11nSDK {
    /// <summary>
    /// Base class for datetime/date/time formatter
    /// </summary>
    abstract class BaseTimeFormatter : Formatter {
        /// <summary>
        /// An empty format means "use the subclass's standard pattern"; a non-empty one is passed
        /// to DateTime.ToString.
        /// </summary>
        protected BaseTimeFormatter(CultureInfo culture, TimeZoneInfo timezone, string format) : base(culture) {
            TimeZone = timezone;
            CustomFormat = format;
        }

        /// <summary>
        /// create payload string from DateTime object. 
        /// This function should return different format which matches datetime/date/time for each subclass.
        /// </summary>
        /// <param name="dt"> input date time </param>
        /// <returns> construced string</returns>
        protected abstract string Convert(DateTime dt);


        /// <returns>applied timezone</returns>
        protected TimeZoneInfo TimeZone {
            get;
        }

        /// <returns>custom format user has defined</returns>
        protected string CustomFormat {
            get;
        }


        /// <summary>
        /// Format ISO-8601 date time payload into customer format
        /// </summary>
        /// <param name="datetime">payload should be formatted with ISO-8601 </param>
        /// <param name="option">for futher custom format option</param>
        /// <returns>payload formatted into customer's format</returns>
        internal override string Format(string datetime, string option) {
            // Any option disables formatting and returns the input text unchanged.
            if(!string.IsNullOrEmpty(option)) {
                //It's not defiened yet. Just returns payload itself
                return datetime;
            }

            try {
                // RoundtripKind keeps a trailing Z or offset as UTC/local and leaves unmarked
                // times unspecified, which ConvertTime then treats as local.
                DateTime dateTime = DateTime.Parse(datetime, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                dateTime = TimeZoneInfo.ConvertTime(dateTime, TimeZone);
                if (string.IsNullOrEmpty(CustomFormat)) {
                    return Convert(dateTime);
                } else {
                    return dateTime.ToString(CustomFormat, Culture);
                }
            } catch(FormatException) {
                return datetime;
            }
        }
    }
}
