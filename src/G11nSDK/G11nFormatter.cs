using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace G11nSDK {
    /// <summary>
    /// Static entry point that replaces every {{format VALUE "TYPE" ...}} token in a text; the
    /// private constructor keeps it from being instantiated.
    /// </summary>
    public class G11nFormatter {

        private G11nFormatter() { }

        /// <summary>
        /// Matches {{format}} with an optional lazy body; the body stops at the first "}}", so a
        /// token cannot contain that sequence.
        /// </summary>
        private static readonly Regex FORMAT_PATTERN = new Regex(@"\{\{format(\s+(?<value>.*?))?\}\}");
        /// <summary>
        /// Each item is either a single- or double-quoted string (closing quote must match the
        /// opening one) or a bare number like -12 or 3.5; both land in the "value" group.
        /// </summary>
        private static readonly Regex FORMAT_CONTENT_PATTERN = new Regex("((?<quot>['\"])(?<value>.*?)\\k<quot>)|(?<value>-?\\d+(?:\\.\\d+)?)");


        public static string FormatMAString(string content) {
            return FormatMAString(content, CultureInfo.CurrentCulture, TimeZoneInfo.Local, null);
        }

        public static string FormatMAString(string content, CultureInfo culture) {
            return FormatMAString(content, culture, TimeZoneInfo.Local, null);
        }

        public static string FormatMAString(string content, CultureInfo culture, TimeZoneInfo timezone) {
            return FormatMAString(content, culture, timezone, null);
        }

        /// <summary>
        /// Unmatched or malformed tokens are replaced by their raw body, so bad input degrades to
        /// the inner text instead of throwing.
        /// </summary>
        public static string FormatMAString(string content, CultureInfo culture, TimeZoneInfo timezone, G11nUserPreferences preferences) {
            MatchEvaluator replacer = m => {
                MatchCollection contentGroups = FORMAT_CONTENT_PATTERN.Matches(m.Groups["value"].Value);

                // A token needs value and type, plus at most option and placeholder: 2 to 4 items,
                // anything else is returned unformatted.
                if (contentGroups.Count < 2 || contentGroups.Count > 4) {
                    return m.Groups["value"].Value;
                }
                // Rejects bodies with stray text between items, e.g. {{format 1 x "integer"}},
                // which Matches alone would skip over silently.
                if (!validateRegexResults(m.Groups["value"].Value, contentGroups)) {
                    return m.Groups["value"].Value;
                }

                //left to right
                string value = contentGroups[0].Groups["value"].Value;
                string format = contentGroups[1].Groups["value"].Value;

                //third and possibly fourth item can be option and placeholder. The value of contentGroups.Count determines what are the item contains
                string option = string.Empty;
                // Items are positional: value, type, then optional third and fourth.
                if (contentGroups.Count > 2) {
                    option = contentGroups[2].Groups["value"].Value;
                }
                string placeholder = string.Empty;
                if (contentGroups.Count >3) {
                    placeholder = contentGroups[3].Groups["value"].Value;
                }

                //determine what are option and placeholder: OPTION and "default:PLACEHOLDER"
                // or                                      "default:PLACEHOLDER"
                // or                                      "VALUE"
                if(placeholder.StartsWith("default:")) {
                    placeholder = placeholder.Substring("default:".Length);
                } else if (option.StartsWith("default:")) {
                    placeholder = option.Substring("default:".Length);
                    option = string.Empty;
                } else if(!string.IsNullOrEmpty(placeholder)) {
                    // A fourth item without the "default:" prefix makes the token invalid, so the
                    // value is returned as is.
                    return value;
                }

                // Preferences are normalised per token so null preferences or null fields become
                // empty strings before reaching the formatters.
                return GetFormattedString(format, value, option, placeholder, culture, timezone, TransformPreference(preferences));
            };
            return FORMAT_PATTERN.Replace(content, replacer);
        }


        /// <summary>
        /// check the corrctness of the format {{format 1.23 "percentage"}} or {{format 4.56 "decimal"}}
        /// </summary>
        /// <param name="text">original text</param>
        /// <param name="groups">checked groups. For {{format 1.23 "percentage"}} per example, this param should be ["1.23", "percentage"]</param>
        /// <returns></returns>
        private static bool validateRegexResults(string text, MatchCollection groups) {
            // Checks that only whitespace separates consecutive matches; for " 1.23  \"decimal\""
            // the gap between them is "  ".
            for (int i = 1; i < groups.Count; i++) {
                if (!string.IsNullOrWhiteSpace(text.Substring(groups[i - 1].Index + groups[i-1].Length, groups[i].Index - groups[i-1].Index - groups[i - 1].Length))) {
                    return false;
                }
            }

            // Leading text before the first item must also be whitespace.
            if(!string.IsNullOrWhiteSpace(text.Substring(0, groups[0].Index))) {
                return false;
            }

            // Trailing text after the last item must also be whitespace.
            if(!string.IsNullOrWhiteSpace(text.Substring(groups[groups.Count-1].Index + groups[groups.Count - 1].Length))) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Unknown types leave formatter null; then the placeholder is used if given, otherwise the
        /// raw value.
        /// </summary>
        private static string GetFormattedString(string type, string value, string option, string placeholder, CultureInfo culture, TimeZoneInfo timezone, G11nUserPreferences pref) {
            Formatter formatter = null;
            switch(type) {
                case "date":
                    // An empty preference format makes the formatter fall back to the culture's
                    // standard pattern.
                    formatter = new DateFormatter(culture, timezone, pref.DateFormat);
                    break;
                case "time":
                    formatter = new TimeFormatter(culture, timezone, pref.TimeFormat);
                    break;
                case "datetime":
                    // datetime formatter formats datatime with date and time. If one of the preference is empty, then datetime formatter can only formats it with default form.
                    if(string.IsNullOrEmpty(pref.DateFormat) || string.IsNullOrEmpty(pref.TimeFormat)) {
                        formatter = new DateTimeFormatter(culture, timezone, string.Empty);
                    } else {
                        //the 'datetime formatter' would return always format like Date + Time
                        formatter = new DateTimeFormatter(culture, timezone, pref.DateFormat + " " + pref.TimeFormat);
                    }
                    break;
                case "integer":
                    formatter = new IntegerFormatter(culture, pref.DecimalSeparator, pref.ThousandSeparator);
                    break;
                case "decimal":
                    formatter = new DecimalFormatter(culture, pref.DecimalSeparator, pref.ThousandSeparator);
                    break;
                case "percentage":
                    formatter = new PercentageFormatter(culture, pref.DecimalSeparator, pref.ThousandSeparator);
                    break;
            }
            if(formatter != null) {
                return formatter.Format(value, option);
            } else if(!string.IsNullOrEmpty(placeholder)) {
                return placeholder;
            }
            return value;
        }

        /// <summary>
        /// to eliminate the difference between Android and iOS. ( h:mmA, h:mm tt ) => Android -> h:mm A, iOS -> h:mm a
        /// </summary>
        /// <param name="current">input user preference</param>
        /// <returns> new user preference, whose TimeFormat is converted into .NET format</returns>
        private static G11nUserPreferences TransformPreference(G11nUserPreferences current) {
            // Copies into a new object so the caller's preferences are never mutated by the time
            // format rewrite below.
            G11nUserPreferences pref = new G11nUserPreferences {
                DateFormat = current?.DateFormat ?? string.Empty,
                TimeFormat = current?.TimeFormat ?? string.Empty,
                DecimalSeparator = current?.DecimalSeparator ?? string.Empty,
                ThousandSeparator = current?.ThousandSeparator ?? string.Empty
            };
            // Only the exact string "h:mmA" is rewritten into the .NET pattern "h:mm tt"; other
            // time formats pass through unchanged.
            switch(pref.TimeFormat) {
                case "h:mmA": pref.TimeFormat = "h:mm tt"; break;
            }
            return pref;
        }
    }

}
