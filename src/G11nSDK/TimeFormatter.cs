using System;
using System.Globalization;

namespace G11nSDK {
    /// <summary>
    /// Time formatter formats only time
    /// </summary>
    class TimeFormatter : BaseTimeFormatter {
        internal TimeFormatter(CultureInfo culture, TimeZoneInfo timezone, string customFormat) : base(culture, timezone, customFormat) { }

        /// <summary>
        /// "t" is the culture's short time pattern.
        /// </summary>
        protected override string Convert(DateTime dt) {
            return dt.ToString("t", Culture);
        }
    }
}
