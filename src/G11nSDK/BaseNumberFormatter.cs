/*
 * Shared base for the integer, decimal and percentage formatters. Format parses the text as an
 * invariant-culture double and hands it to the subclass Convert, which renders it through
 * numberFormat. On a FormatException or OverflowException the original text is returned unchanged.
 */
using System;
using System.Globalization;
using System.Linq;

namespace G11nSDK {
    /// <summary>
    /// Base formatter for number formatting ( integer/decimal/percentage )
    /// </summary>
    abstract class BaseNumberFormatter : Formatter {
        protected BaseNumberFormatter(CultureInfo culture, string decimalSeparator, string groupSeparator) : base(culture) {
            //Create NumberFormat instance from CultureInfo's NumberFormat instance
            this.numberFormat = (NumberFormatInfo)culture.NumberFormat.Clone();
            //user can specify decimal separator and group separator ( thousand separator )
            if (!string.IsNullOrEmpty(decimalSeparator)) {
                // The percent separators are set as well, so that "P" patterns in subclasses use
                // the override too.
                this.numberFormat.NumberDecimalSeparator = decimalSeparator;
                this.numberFormat.PercentDecimalSeparator = decimalSeparator;
            }
            if (!string.IsNullOrEmpty(groupSeparator)) {
                this.numberFormat.NumberGroupSeparator = groupSeparator;
                this.numberFormat.PercentGroupSeparator = groupSeparator;
            }
        }

        protected NumberFormatInfo numberFormat;
        protected abstract string Convert(double number, string option);

        internal override string Format(string text, string option) {
            try {
                // Invariant parsing means the input is read with a dot as the decimal point,
                // whatever the target culture.
                double number = double.Parse(text, CultureInfo.InvariantCulture);
                return Convert(number, option);
            } catch(Exception e) when (e is FormatException || e is OverflowException) {
                return text;
            }
        }
    }
}
