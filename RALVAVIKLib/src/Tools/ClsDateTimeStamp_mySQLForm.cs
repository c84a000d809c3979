/*
 * Static helpers over ClsDateTimeStamp in MySQLform mode. Each call builds a fresh instance, so no
 * state is shared between calls, and calls Calculate on the given DateTime before reading the
 * stamps.
 */
using System;
using static RALVAVIK.Lib.Tools.ClsDateTimeStamp;

namespace RALVAVIK.Lib.Tools
{
    public class ClsDateTimeStamp_mySQLForm
    {
        public static string GetDateTimeStamp(DateTime xDate)
        {
            ClsDateTimeStamp objDTS = new ClsDateTimeStamp(DateTimeMode_enum.MySQLform);
            objDTS.Calculate(xDate);
            // Date and time stamps are joined with no separator between them.
            return objDTS.DateStamp + objDTS.TimeStamp;
        }

        public static string GetDateStamp(DateTime xDate)
        {
            ClsDateTimeStamp objDTS = new ClsDateTimeStamp(DateTimeMode_enum.MySQLform);
            objDTS.Calculate(xDate);
            return objDTS.DateStamp;
        }
    }
}
