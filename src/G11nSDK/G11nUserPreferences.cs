namespace G11nSDK {
    /// <summary>
    /// user formatting preference
    /// </summary>
    public class G11nUserPreferences {
        /// <summary>
        /// date format
        /// </summary>
        public string DateFormat {
            set; get;
        }

        /// <summary>
        /// time format
        /// </summary>
        public string TimeFormat {
            set; get;
        }

        /// <summary>
        /// decimal separator
        /// </summary>
        public string DecimalSeparator {
            set; get;
        }

        /// <summary>
        /// thousand separator
        /// </summary>
        public string ThousandSeparator {
            set; get;
        }
    }
}
