/*
 * Formats a parsed double as a grouped decimal, driven by an option string. A leading digit count
 * picks the "N" precision, and a "shorten" token scales the number by a power of ten and appends a
 * locale suffix. Convert parses the option and either formats directly or passes a ready "N"
 * pattern to Shorten. Shorten finds the suffix row by walking the culture's parent chain and picks
 * thresholds per language family.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace G11nSDK {
    /// <summary>
    /// decimal formatter. Inherited from BaseNumberFormatter
    /// </summary>
    class DecimalFormatter : BaseNumberFormatter {
        /// <summary>
        /// Each language has four suffixes, indexed 0 to 3 by the scale Shorten chooses; an empty
        /// entry adds no word. Lookup falls back through parent cultures, so "fr-CA" uses the "fr"
        /// row.
        /// </summary>
        private static readonly Dictionary<CultureInfo, string[]> abbreviations = new Dictionary<CultureInfo, string[]> {
            { CultureInfo.InvariantCulture,new string[]{"K", "M", "B", "T"} },
            { CultureInfo.GetCultureInfo("en"), new string[]{"K", "M", "B", "T"} },
            { CultureInfo.GetCultureInfo("fr"), new string[]{" k", " M", " Md", " Bn"} },
            { CultureInfo.GetCultureInfo("es"), new string[]{" mil", " M", " mil M", " B"} },
            { CultureInfo.GetCultureInfo("nl"), new string[]{"K", " mln.", " mld.", " bln."} },
            { CultureInfo.GetCultureInfo("pt"), new string[]{" mil", " mi", " bi", " tri"} },
            { CultureInfo.GetCultureInfo("de"), new string[]{" Tsd.", " Mio.", " Mrd.", " Bio."} },
            { CultureInfo.GetCultureInfo("it"), new string[]{""," Mio", " Mrd", " Bln"} },
            { CultureInfo.GetCultureInfo("ja"), new string[]{"","万","億","兆"} },
            { CultureInfo.GetCultureInfo("zh-Hans"), new string[]{"","万","亿","万亿"} },
            { CultureInfo.GetCultureInfo("zh-Hant"), new string[]{"","萬","億","兆"} }
        };
        private const string SHORTEN = "shorten";

        internal DecimalFormatter(CultureInfo culture, string decimalSeparator, string groupSeparator) : base(culture, decimalSeparator, groupSeparator) { }


        /// <summary>
        /// format number. parameter's format is like "3,shorten" 
        /// FORMAT ::= OPTION | SHORTEN | SHORTENWithOption
        /// OPTION :: = [0-9]
        /// SHORTEN :: = "shorten"
        /// SHORTENWithOption :: = [0-9],SHORTEN
        /// </summary>
        /// <param name="number"> double value</param>
        /// <param name="option">formatting option</param>
        /// <returns></returns>
        protected override string Convert(double number, string option) {
            // Option grammar: "3" gives three decimals, "3,shorten" abbreviates with three
            // decimals, "shorten" abbreviates with none, empty gives default "N".
            if(option == null) {
                option = string.Empty;
            }
            // Empty pieces are dropped, so "3," splits to just "3" and yields N3, while ",shorten"
            // becomes a single "shorten" item.
            string[] optionStrings = option.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            if(optionStrings.Length > 0) {
                int digits;
                try {
                    // A non-numeric first item, including "shorten" itself, falls back to zero
                    // digits, so a plain "shorten" formats with "N0".
                    digits = int.Parse(optionStrings[0]);
                } catch(Exception e) when (e is FormatException || e is OverflowException) {
                    digits = 0;
                }
                string fmt = string.Format("N{0}", digits);
                if (optionStrings.Length == 1) {
                    // With one item, the number is either abbreviated with N0 or formatted at the
                    // given precision; for example, "2" turns 1234.5 into "1,234.50" in English.
                    return SHORTEN.Equals(optionStrings[0]) ? Shorten(number, fmt) : number.ToString(fmt, this.numberFormat);
                } else if(optionStrings.Length == 2 && SHORTEN.Equals(optionStrings[1])) {
                    // Only a number followed by exactly "shorten" reaches this branch; for
                    // example, "1,shorten" abbreviates with one decimal.
                    return Shorten(number, fmt);
                } else {
                    //if input does not satisfy the format, the fromatter just format it as a normalized formatter. (E.g. 3,hello, , 2, 3,)
                    return number.ToString("N", this.numberFormat);
                }
            }
            // Empty or all-comma options use "N", whose decimal count comes from the culture's
            // NumberDecimalDigits.
            return number.ToString("N", this.numberFormat);
        }


        /// <summary>
        /// Shortened number format. 5000 => 5K ,2500000 => 2.5M
        /// It computes number for each locale and returns it.
        /// </summary>
        /// <param name="number"> The number which should be formatted</param>
        /// <param name="fmt">standard number format. For example, if input number is 1000000.12345, and number value is NO, the return value is 1M. (fmt="N0")</param>
        /// <returns></returns>
        private string Shorten(double number, string fmt) {
            string[] abbreviation;
            CultureInfo current = Culture;
            bool exist = abbreviations.TryGetValue(current, out abbreviation);
            // The loop ends because the invariant culture's parent is itself and is a table key;
            // "en-US" stops at "en".
            while(!exist) {
                current = current.Parent;
                exist = abbreviations.TryGetValue(current, out abbreviation);
            }

            // Thresholds compare the floored magnitude while the signed value is divided, so
            // -2500000 with "1,shorten" gives -2.5M, and 999.9 stays below the thousand step.
            double numAbs = Math.Floor(Math.Abs(number));
            int index = -1;

            // Spanish keeps millions up to 10^10 and only then divides by 10^9. For example,
            // 2.5e10 with "1,shorten" becomes "25,0 mil M".
            if (current.Equals(CultureInfo.GetCultureInfo("es"))) {
                if (numAbs >= Math.Pow(10, 12)) {
                    number = number / Math.Pow(10, 12);
                    index = 3;
                } else if (numAbs < Math.Pow(10, 12) && numAbs >= Math.Pow(10, 10)) {
                    number = number / Math.Pow(10, 9);
                    index = 2;
                } else if (numAbs < Math.Pow(10, 10) && numAbs >= Math.Pow(10, 6)) {
                    number = number / Math.Pow(10, 6);
                    index = 1;
                } else if (numAbs < Math.Pow(10, 6) && numAbs >= Math.Pow(10, 3)) {
                    number = number / Math.Pow(10, 3);
                    index = 0;
                }
            } else if (current.Equals(CultureInfo.GetCultureInfo("ja")) || current.Equals(CultureInfo.GetCultureInfo("zh-Hans")) || current.Equals(CultureInfo.GetCultureInfo("zh-Hant"))) {
                if (numAbs >= Math.Pow(10, 12)) {
                    number = number / Math.Pow(10, 12);
                    index = 3;
                } else if (numAbs < Math.Pow(10, 12) && numAbs >= Math.Pow(10, 8)) {
                    number = number / Math.Pow(10, 8);
                    index = 2;
                } else if (numAbs < Math.Pow(10, 8) && numAbs >= Math.Pow(10, 4)) {
                    number = number / Math.Pow(10, 4);
                    index = 1;
                }
            } else if (current.Equals(CultureInfo.GetCultureInfo("it"))) {
                if (numAbs >= Math.Pow(10, 12)) {
                    number = number / Math.Pow(10, 12);
                    index = 3;
                } else if (numAbs < Math.Pow(10, 12) && numAbs >= Math.Pow(10, 9)) {
                    number = number / Math.Pow(10, 9);
                    index = 2;
                } else if (numAbs < Math.Pow(10, 9) && numAbs >= Math.Pow(10, 6)) {
                    number = number / Math.Pow(10, 6);
                    index = 1;
                }
            } else {
                if (numAbs >= Math.Pow(10, 12)) {
                    number = number / Math.Pow(10, 12);
                    index = 3;
                } else if (numAbs < Math.Pow(10, 12) && numAbs >= Math.Pow(10, 9)) {
                    number = number / Math.Pow(10, 9);
                    index = 2;
                } else if (numAbs < Math.Pow(10, 9) && numAbs >= Math.Pow(10, 6)) {
                    number = number / Math.Pow(10, 6);
                    index = 1;
                } else if (numAbs < Math.Pow(10, 6) && numAbs >= Math.Pow(10, 3)) {
                    number = number / Math.Pow(10, 3);
                    index = 0;
                }
            }

            // The index stays -1 when no threshold matched, so the number prints unscaled with no
            // suffix.
            return number.ToString(fmt, this.numberFormat) + (index >= 0 ? abbreviation[index] : string.Empty);
        }
    }
}
