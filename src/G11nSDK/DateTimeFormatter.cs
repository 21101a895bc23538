using System;
using System.Globalization;

namespace G11nSDK {
    /// <summary>
    /// Date time formatter for formatting date + time
    /// </summary>
    class DateTimeFormatter : BaseTimeFormatter {
        internal DateTimeFormatter(CultureInfo culture, TimeZoneInfo timezone, string customFormat) : base(culture, timezone, customFormat) { }

        /// <summary>
        /// "g" is the culture's short date plus short time pattern.
        /// </summary>
        protected override string Convert(DateTime dt) {
            return dt.ToString("g", Culture);
        }
    }
}
