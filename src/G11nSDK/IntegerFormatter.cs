/*
 * Rounds to a whole number with group separators using "N0", so 1234.6 becomes "1,235" in English.
 * Any non-empty option returns the invariant raw number instead.
 */
using System;
using System.Globalization;
using System.Linq;

namespace G11nSDK {
    /// <summary>
    /// Integer formatter. Inherited from BaseNumberFormatter
    /// </summary>
    class IntegerFormatter : BaseNumberFormatter {
        internal IntegerFormatter(CultureInfo culture, string decimalSeparator, string groupSeparator) : base(culture, decimalSeparator, groupSeparator) { }

        protected override string Convert(double number, string option) {
            if(!string.IsNullOrEmpty(option)) {
                return number.ToString(CultureInfo.InvariantCulture);
            }
            return number.ToString("N0", this.numberFormat);
        }
    }
}
