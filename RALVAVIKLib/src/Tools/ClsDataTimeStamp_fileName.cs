/*
 * Joins the MySQLform date stamp and time stamp of the given DateTime, with an underscore placed
 * between them.
 */
using System;
using static RALVAVIK.Lib.Tools.ClsDateTimeStamp;

namespace RALVAVIK.Lib.Tools
{
    public class ClsDataTimeStamp_fileName
    {
        public static string GetDateTimeStamp(DateTime xDate)
        {
            ClsDateTimeStamp objDTS = new ClsDateTimeStamp(DateTimeMode_enum.MySQLform);
            objDTS.Calculate(xDate);
            return objDTS.DateStamp + "_" + objDTS.TimeStamp;
        }
    }
}
