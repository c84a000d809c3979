/*
 * Static helpers over ClsDateTimeStamp in ShortForm mode. Each call creates its own instance and
 * calls Calculate on the given DateTime before reading a stamp.
 */
using System;
using static RALVAVIK.Lib.Tools.ClsDateTimeStamp;

namespace RALVAVIK.Lib.Tools
{
    public class ClsDateTimeStamp_shortForm
    {
        public static string GetDateTimeStamp(DateTime xDate)
        {
            ClsDateTimeStamp objDTS = new ClsDateTimeStamp(DateTimeMode_enum.ShortForm);
            objDTS.Calculate(xDate);
            // Returns the instance's combined DateTimeStamp property instead of joining DateStamp
            // and TimeStamp here.
            return objDTS.DateTimeStamp;
        }

        public static string GetDateStamp(DateTime xDate)
        {
            ClsDateTimeStamp objDTS = new ClsDateTimeStamp(DateTimeMode_enum.ShortForm);
            objDTS.Calculate(xDate);
            return objDTS.DateStamp;
        }

        /// <summary>
        /// Stamps the current local time, DateTime.Now, through GetDateTimeStamp.
        /// </summary>
        public static string GetTodayDateStamp() => GetDateTimeStamp(DateTime.Now);
    }
}
