using System;
using System.Globalization;

namespace G11nSDK {
    /// <summary>
    /// Date formatter formats only date
    /// </summary>
    class DateFormatter : BaseTimeFormatter {
        internal DateFormatter(CultureInfo culture, TimeZoneInfo timezone, string customFormat) : base(culture, timezone, customFormat) { }

        /// <summary>
        /// "d" is the culture's short date pattern.
        /// </summary>
        protected override string Convert(DateTime dt) {
            return dt.ToString("d", Culture);
        }
    }
}
