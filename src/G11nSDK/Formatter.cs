using System.Globalization;

namespace G11nSDK {
    /// <summary>
    /// Formatter for G11n content
    /// </summary>
    abstract class Formatter {

        /// <param name="culture"> locale for formatting</param>
        protected Formatter(CultureInfo culture) {
            // All formatters read locale rules from this culture; it is fixed at construction.
            Culture = culture;
        }

        /// <param name="content"> original data</param>
        /// <param name="option"> format option </param>
        /// <returns>formatted text</returns>
        abstract internal string Format(string content, string option);


        /// <returns> locale for formatting </returns>
        protected CultureInfo Culture { get; }
    }
}
