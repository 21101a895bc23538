/*
 * Multiplies by 100 and shows no decimals using "P0", so 0.256 becomes 26 with the culture's
 * percent sign. A non-empty option returns the raw invariant number instead.
 */
using System;
using System.Globalization;

namespace G11nSDK {
    /// <summary>
    /// Percentage formatter
    /// </summary>
    class PercentageFormatter : BaseNumberFormatter {
        internal PercentageFormatter(CultureInfo culture, string decimalSeparator, string groupSeparator) : base(culture, decimalSeparator, groupSeparator) { }

        protected override string Convert(double number, string option) {
            if(!string.IsNullOrEmpty(option)) {
                return number.ToString(CultureInfo.InvariantCulture);
            }
            return number.ToString("P0", this.numberFormat);
        }
    }
}
