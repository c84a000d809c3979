/*
 * Formats a DateTime into standard-form stamps by building a ClsDateTimeStamp in StandardForm
 * mode, running Calculate on it, then reading its DateStamp and TimeStamp.
 */
using System;
using static RALVAVIK.Lib.Tools.ClsDateTimeStamp;

namespace RALVAVIK.Lib.Tools
{
    public class ClsDateTimeStamp_standardForm
    {
        public static string GetDateTimeStamp(DateTime xDate)
        {
            ClsDateTimeStamp objDTS = new ClsDateTimeStamp(DateTimeMode_enum.StandardForm);
            // Calculate runs before either stamp is read.
            objDTS.Calculate(xDate);
            // Date and time parts are joined with a single space.
            return objDTS.DateStamp + " " + objDTS.TimeStamp;
        }

        public static string GetDateStamp(DateTime xDate)
        {
            ClsDateTimeStamp objDTS = new ClsDateTimeStamp(DateTimeMode_enum.StandardForm);
            objDTS.Calculate(xDate);
            // Only the date part is returned, without the time.
            return objDTS.DateStamp;
        }
    }
}
