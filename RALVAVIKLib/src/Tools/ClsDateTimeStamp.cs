/*
 * Formats a DateTime as text in three layouts and reads back the compact short layout. An instance
 * keeps ThisDate together with the DateStamp and TimeStamp strings built from it. RecalculateOnly
 * rebuilds both strings from the current mode and delimiters, and DateTimeStamp joins them.
 * Setting DateTimeMode resets all four delimiters, so any custom delimiter has to be set after the
 * mode. The static Get_ helpers each build a temporary instance for one call. GetLogTime and
 * ConvStamp format on their own and do not use the mode's delimiters.
 */
using System;
using System.Globalization;

namespace RALVAVIK.Lib.Tools {
    public class ClsDateTimeStamp {
        /// <summary>
        /// Chooses the layout. StandardForm gives "yyyy-MM-dd-HH:mm:ss". MySQLform gives
        /// "yyyyMMddHHmmss". ShortForm gives one character for years past 2000, one character for
        /// the month, a two-digit day, "_" and then "HHmmss".
        /// </summary>
        public enum DateTimeMode_enum {
            StandardForm = 0,
            MySQLform = 1,
            ShortForm = 2,
        }
        public String DateDelimiter { get; set; }
        public String TimeDelimiter { get; set; }
        public String TenthSecDelimiter { get; set; }
        public String DateTimeDelimiter { get; set; }

        private DateTimeMode_enum _dateTimeMode = ClsDateTimeStamp.DateTimeMode_enum.StandardForm;
        public DateTimeMode_enum DateTimeMode {
            get {
                return _dateTimeMode;
            }
            // Setting the mode only updates the delimiters. The stamps stay as they are until
            // RecalculateOnly or Calculate runs again.
            set {
                _dateTimeMode = value;
                switch (_dateTimeMode) {
                    case DateTimeMode_enum.ShortForm:
                        DateDelimiter = String.Empty;
                        TimeDelimiter = String.Empty;
                        TenthSecDelimiter = String.Empty;
                        DateTimeDelimiter = "_";
                        break;

                    case DateTimeMode_enum.MySQLform:
                        DateDelimiter = String.Empty;
                        TimeDelimiter = String.Empty;
                        TenthSecDelimiter = String.Empty;
                        DateTimeDelimiter = String.Empty;
                        break;

                    default:
                        DateDelimiter = "-";
                        TimeDelimiter = ":";
                        TenthSecDelimiter = String.Empty;
                        DateTimeDelimiter = "-";
                        break;
                }
            }
        }

        public String DateStamp { get; set; }
        public String TimeStamp { get; set; }
        /// <summary>
        /// Before any calculation the stamps are null, so the result holds only the delimiter.
        /// </summary>
        public String DateTimeStamp {
            get {
                return DateStamp + DateTimeDelimiter + TimeStamp;
            }
        }

        public DateTime ThisDate { get; set; }
        /// <summary>
        /// Gives a two-digit year past 2000, then month and day, "-", the time, and milliseconds
        /// after a dot, e.g. "240305-140709.012".
        /// </summary>
        public static String GetLogTime(DateTime aa) {
            return String.Format("{0:d2}{1:d2}{2:d2}-{3:d2}{4:d2}{5:d2}.{6:d3}",
                aa.Year - 2000,
                aa.Month,
                aa.Day,

                aa.Hour,
                aa.Minute,
                aa.Second,
                aa.Millisecond
                );
        }

        public static String GetLogTime() {
            return GetLogTime(DateTime.Now);
        }

        public static String Get_standardForm() {
            ClsDateTimeStamp a = new ClsDateTimeStamp(ClsDateTimeStamp.DateTimeMode_enum.StandardForm, DateTime.Now);
            return a.DateTimeStamp;
        }
        public static String Get_standardForm(DateTime xTime) {
            ClsDateTimeStamp a = new ClsDateTimeStamp(ClsDateTimeStamp.DateTimeMode_enum.StandardForm, xTime);
            return a.DateTimeStamp;
        }
        public static String Get_standardForm_date() {
            ClsDateTimeStamp a = new ClsDateTimeStamp(ClsDateTimeStamp.DateTimeMode_enum.StandardForm, DateTime.Now);
            return a.DateStamp;
        }
        public static String Get_standardForm_date(DateTime xTime) {
            ClsDateTimeStamp a = new ClsDateTimeStamp(ClsDateTimeStamp.DateTimeMode_enum.StandardForm, xTime);
            return a.DateStamp;
        }

        public static String Get_mySQLForm() {
            ClsDateTimeStamp a = new ClsDateTimeStamp(ClsDateTimeStamp.DateTimeMode_enum.MySQLform, DateTime.Now);
            return a.DateTimeStamp;
        }
        public static String Get_mySQLForm(DateTime xTime) {
            ClsDateTimeStamp a = new ClsDateTimeStamp(ClsDateTimeStamp.DateTimeMode_enum.MySQLform, xTime);
            return a.DateTimeStamp;
        }
        public static String Get_shortForm() {
            ClsDateTimeStamp a = new ClsDateTimeStamp(ClsDateTimeStamp.DateTimeMode_enum.ShortForm, DateTime.Now);
            return a.DateTimeStamp;
        }
        public static String Get_shortForm(DateTime xTime) {
            ClsDateTimeStamp a = new ClsDateTimeStamp(ClsDateTimeStamp.DateTimeMode_enum.ShortForm, xTime);
            return a.DateTimeStamp;
        }
        
        /// <summary>
        /// Parses the last 11 characters of the text as a short-form stamp, so a prefix such as a
        /// file name is allowed. It returns a reply with Status 0 and sets data_out on success. On
        /// failure Status stays -1, Msg holds the reason, and data_out is the current time.
        /// </summary>
        public static ClsReply Resolve_shortForm(String sDateTimeStamp, out DateTime data_out) {
            ClsReply rr = new ClsReply();
            data_out = DateTime.Now;
            // offset is only used after the length check passes, because || stops before the
            // Substring when the text is shorter than 11 characters.
            int offset = sDateTimeStamp.Length - 11;
            if ((sDateTimeStamp.Length < 11) || (sDateTimeStamp.Substring(offset + 4, 1)) != "_") {
                rr.Msg = sDateTimeStamp + " not a valid";
                return rr;
            }
            // Each character is upper-cased so that lowercase letters decode the same way as the
            // letters Hexx.FromNum writes.
            String sYear = sDateTimeStamp.Substring(offset, 1).ToUpper();
            String s2 = sDateTimeStamp.Substring(offset + 1, 1).ToUpper();
            String sDay = sDateTimeStamp.Substring(offset + 2, 2).ToUpper();
            String sTime = sDateTimeStamp.Substring(offset + 5, 6).ToUpper();
            DateTime s5;
            s5 = default(DateTime);
            try {
                s5 = DateTime.ParseExact(sTime, "HHmmss", new CultureInfo("en-SG"));
            }
            catch (System.FormatException) {
                rr.Msg = sTime + " is not in the correct format.";
                return rr;
            }

            // Characters '0' to '9' decode to 0 to 9, and letters decode from 'A' = 10 upward, so
            // 'O' gives 24 and the year 2024. The month uses the same rule, so 'C' is 12.
            int iYear = sYear[0] - 48;
            if (iYear > 9) iYear = sYear[0] - 65 + 10;
            iYear += 2000;

            int iMonth = s2[0] - 48;
            if (iMonth > 9) iMonth = s2[0] - 65 + 10;

            int iDay;
            if (!Conv.Parse_int2(sDay, out iDay)) {
                rr.Msg = "error on day string";
                return rr;
            }

            // The range checks catch letters outside the accepted range. The DateTime constructor
            // below still rejects a day that is too large for the month, for example 31 in a
            // 30-day month.
            if (iYear < 2000 | iYear > 2035 |
                iMonth < 1 | iMonth > 12 |
                iDay < 1 | iDay > 31) {
                rr.Msg = sDateTimeStamp + " not a valid";
                return rr;
            }

            try {
                data_out = new DateTime(iYear, iMonth, iDay, s5.Hour, s5.Minute, s5.Second);
            }
            catch (Exception ex) {
                rr.Msg = ex.Message;
                return rr;
            }
            rr.Status = 0;
            return rr;
        }
        /// <summary>
        /// Rebuilds DateStamp and TimeStamp from ThisDate using the current mode. Only StandardForm
        /// puts the delimiter properties inside the stamps. The other modes join the fields
        /// directly.
        /// </summary>
        public void RecalculateOnly() {
            switch (DateTimeMode) {
                case DateTimeMode_enum.ShortForm:
                    String s1;
                    // Years 2000 to 2035 fit in one character: 24 becomes 'O'. Later years fall
                    // back to two decimal digits, which makes the stamp one character longer than
                    // Resolve_shortForm reads.
                    if (ThisDate.Year < 2036) s1 = Hexx.FromNum(ThisDate.Year - 2000);
                    else s1 = ThisDate.Year.ToString("0000").Substring(2, 2);
                    DateStamp = s1 + Hexx.FromNum(ThisDate.Month) + ThisDate.Day.ToString("00");
                    TimeStamp = ThisDate.Hour.ToString("00") + ThisDate.Minute.ToString("00") + ThisDate.Second.ToString("00");
                    break;
                case DateTimeMode_enum.StandardForm:
                    // "00" does not cut the year, so it prints all four digits.
                    DateStamp = ThisDate.Year.ToString("00") + DateDelimiter + ThisDate.Month.ToString("00") + DateDelimiter + ThisDate.Day.ToString("00");
                    TimeStamp = ThisDate.Hour.ToString("00") + TimeDelimiter + ThisDate.Minute.ToString("00") + TimeDelimiter + ThisDate.Second.ToString("00");
                    break;
                case DateTimeMode_enum.MySQLform:
                    DateStamp = ThisDate.Year.ToString("0000") + ThisDate.Month.ToString("00") + ThisDate.Day.ToString("00");
                    TimeStamp = ThisDate.Hour.ToString("00") + ThisDate.Minute.ToString("00") + ThisDate.Second.ToString("00");
                    break;
            }
        }
        public void Calculate(DateTime xDate) {
            ThisDate = xDate;
            RecalculateOnly();
        }
        /// <summary>
        /// Sets ThisDate and DateStamp from date1 and returns them joined with ":". It does not use
        /// DateTimeMode or the delimiter properties. ShortForm here writes a two-digit decimal year
        /// and the month in hex (10 gives "A"). Any mode other than ShortForm and StandardForm
        /// leaves DateStamp as it was.
        /// </summary>
        public String ConvStamp(
                DateTime date1,
                DateTimeMode_enum xMode = DateTimeMode_enum.ShortForm,
                String xDateDelimiter = "-",
                String xTimeDelimiter = "-") {
            ThisDate = date1;
            switch (xMode) {
                case DateTimeMode_enum.ShortForm:
                    String s1 = (date1.Year - 2000).ToString("00");
                    String s2 = date1.Month.ToString("X");
                    DateStamp = s1 + s2 + date1.Day.ToString("00");
                    break;

                case DateTimeMode_enum.StandardForm:
                    DateStamp = (date1.Year - 2000).ToString("00") + xDateDelimiter + date1.Month.ToString("00") + xDateDelimiter + date1.Day.ToString("00");
                    break;
            }
            // The time is built the same way for every mode, with xTimeDelimiter, which defaults
            // to "-".
            TimeStamp = date1.Hour.ToString("00") + xTimeDelimiter + date1.Minute.ToString("00") + xTimeDelimiter + date1.Second.ToString("00");
            return DateStamp + ":" + TimeStamp;
        }
        /// <summary>
        /// ThisDate and the mode have to be set before RecalculateOnly, because it reads both of
        /// them and the delimiters that the mode sets.
        /// </summary>
        public ClsDateTimeStamp(DateTimeMode_enum xMode, DateTime xDateTime) {
            ThisDate = xDateTime;
            DateTimeMode = xMode;
            RecalculateOnly();
        }

        /// <summary>
        /// This constructor and the one below do not calculate stamps. Call Calculate before
        /// reading DateStamp or TimeStamp.
        /// </summary>
        public ClsDateTimeStamp(DateTimeMode_enum aa) {
            DateTimeMode = aa;
        }
        public ClsDateTimeStamp() {
            DateTimeMode = DateTimeMode_enum.StandardForm;
        }
    }
}
