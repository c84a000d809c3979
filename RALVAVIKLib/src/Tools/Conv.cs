/*
 * Static conversions for loosely formatted values: ceiling division, taking digits out of text,
 * parsing floats, packing ints into 16-bit big-endian bytes, and reading database field values
 * with defaults for null, DBNull and empty. Each Object_x_DBNull method returns true when the
 * value is missing and puts the default in its out value. The matching Object_x wrapper uses that
 * flag to return the default. Failed conversions keep the default silently.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace RALVAVIK.Lib.Tools {
    public static class Conv {
        /// <param name="A">dividend</param>
        /// <param name="B">divisor</param>
        public static int Ceiling_1(int A, int B) {
            int rtn = A / B;
            int rtn1 = A % B;
            if (rtn1 != 0) rtn++;
            return rtn;
        }
        /// <summary>
        /// Parses only the first run of digits, so a sign is ignored: "-12ab" gives 12. Text
        /// without digits gives an empty match, and Parse throws, so the result is null. A value
        /// too large for Int32 also gives null.
        /// </summary>
        public static Int32? Parse_int(this string xValue) {
            Int32? rtn;
            try {
                var match = Regex.Match(xValue, @"(\d+)").Value;
                rtn = Int32.Parse(match);
            }
            catch {
                rtn = null;
            }
            return rtn;
        }
        public static Int32 Parse_int(this string xValue, int xDefault) {
            var rtn = Parse_int(xValue);
            if (rtn == null) return xDefault;
            else return (Int32)rtn;
        }
        /// <summary>
        /// extract the valid digits in xValue
        /// </summary>
        /// <param name="xValue"></param>
        /// <returns></returns>
        public static int Parse_int3(string xValue) {
            // Unlike Parse_int, this throws when there are no digits or the number overflows.
            String snum = Regex.Match(xValue, @"(\d+)").Value;
            return Int32.Parse(snum);
        }
        /// <summary>
        /// Returns false only when xValue has no digit at all. An overflowing number still returns
        /// true, with retValue 0.
        /// </summary>
        public static bool Parse_int2(string xValue, out int retValue) {
            retValue = 0;
            String snum;
            if (!xValue.Any(c => Char.IsDigit(c))) return false;
            snum = Regex.Match(xValue, @"(\d+)").Value;
            try {
                retValue = Int32.Parse(snum);
            }
            catch {
                retValue = 0;
            }
            return true;
        }
        public static string NonBlank(this string input) {
            if (input == null) return "null";
            if (input.Length == 0) return "blank";
            return input;
        }
        public static float Parse_float(string xValue) {
            float rr;
            try {
                // Always uses the invariant culture, so '.' is the decimal point. Text that does
                // not parse gives 0.
                rr = float.Parse(xValue, CultureInfo.InvariantCulture);
            }
            catch (Exception) {
                rr = 0;
            }
            return rr;
        }

        public static float Parse_float2(string xValue) {
            float frac;

            // The sign comes only from a leading '-'. The whole part is the digits before '.', and
            // the fraction is the digits after '.' divided by 10^n: "-3.25" gives -(3 + 25/100).
            bool negative = xValue.Substring(0, 1) == "-";
            int xx1 = xValue.IndexOf(".");
            if (xx1 == -1) {
                frac = 0;
            }
            else {
                String ss = xValue.Substring(xx1 + 1);
                int ss1 = ss.Length;
                float mul1 = 1;
                for (int jj = 0; jj < ss1; jj++) {
                    mul1 *= 10;
                }
                frac = Parse_int(ss, 0) / mul1;
            }
            int ii1 = Parse_int(xx1 == -1 ? xValue : xValue.Substring(0, xx1), 0);
            if (negative)
                return -(ii1 + frac);
            else
                return (ii1 + frac);
        }

        /// <summary>
        /// Writes each int as two bytes, high byte first: 0x1234 gives 0x12, 0x34. Bits above 16
        /// are dropped. Returns the number of bytes written, and out_data must have room for them.
        /// </summary>
        public static int Convert(int[] data, int offset, int len, byte[] out_data, int out_offset) {
            for (int i = 0; i < len; i++) {
                out_data[i * 2 + out_offset] = (byte)(data[i + offset] >> 8);
                out_data[i * 2 + out_offset + 1] = (byte)(data[i + offset] & 0xff);
            }
            return len * 2;
        }

        public static bool Object_str_DBNull(object a, out string xValue, string xDefault = "") {
            xValue = xDefault;
            // Unlike the other readers, an empty string here is not treated as missing.
            bool rtn = ((a == null) | System.Convert.IsDBNull(a));
            if (!rtn) {
                try {
                    xValue = System.Convert.ToString(a);
                }
                catch { }
            }
            return (rtn);
        }
        public static bool Object_decimal_DBNull(object a, out decimal xValue, decimal xDefault = 0) {
            xValue = xDefault;
            bool rtn = ((a == null) || System.Convert.IsDBNull(a) || string.IsNullOrEmpty(a.ToString()));
            if (!rtn) {
                try {
                    xValue = System.Convert.ToDecimal(a);
                }
                catch { }
            }
            return rtn;
        }
        public static bool Object_int_DBNull(object a, out int xValue, int xDefault = 0) {
            xValue = xDefault;
            bool rtn = ((a == null) || System.Convert.IsDBNull(a) || string.IsNullOrEmpty(a.ToString()));
            if (!rtn) {
                try {
                    xValue = System.Convert.ToInt32(a);
                }
                catch { }
            }
            return (rtn);
        }
        public static bool Object_bool_mySQL_DBNull(object a, out bool xValue, bool xDefault = false) {
            xValue = xDefault;
            bool rtn = ((a == null) || System.Convert.IsDBNull(a) || string.IsNullOrEmpty(a.ToString()));
            if (!rtn) {
                try {
                    // Any non-zero number counts as true. Text such as "true" fails ToInt32, so
                    // the default is kept, and the method still returns false.
                    xValue = (System.Convert.ToInt32(a) != 0);
                }
                catch { }
            }
            return (rtn);
        }
        public static bool Object_dateTime_DBNull(object a, out DateTime xValue) {
            // This fixed fallback is what Object_dateTime returns for a missing or unparsable
            // value.
            xValue = new DateTime(1800, 1, 1);
            bool rtn = ((a == null) || System.Convert.IsDBNull(a) || string.IsNullOrEmpty(a.ToString()));
            if (!rtn) {
                try {
                    xValue = System.Convert.ToDateTime(a);
                }
                catch { }
            }
            return rtn;
        }
        /// <summary>
        /// convert into a bool value
        /// </summary>
        /// <param name="a">NULL/DBNull/string/int</param>
        /// <param name="xDefault"></param>
        /// <returns></returns>
        public static bool Object_bool(object a, bool xDefault = true) {
            bool rtn;
            return (Object_bool_mySQL_DBNull(a, out rtn, xDefault)) ? xDefault : rtn;
        }
        /// <summary>
        /// convert into a string
        /// </summary>
        /// <param name="a">NULL/DBNull/string/Number</param>
        /// <param name="xDefault"></param>
        /// <returns></returns>
        public static string Object_str(object a, string xDefault = "") {
            string rtn = "";
            return (Object_str_DBNull(a, out rtn, xDefault)) ? xDefault : rtn;
        }
        /// <summary>
        /// convert into a decimal
        /// </summary>
        /// <param name="a">DBNull/string/Number</param>
        /// <param name="xDefault"></param>
        /// <returns></returns>
        public static decimal Object_decimal(object a, decimal xDefault = 0) {
            decimal rtn;
            return (Object_decimal_DBNull(a, out rtn, xDefault)) ? xDefault : rtn;
        }
        /// <summary>
        /// convert into a int
        /// </summary>
        /// <param name="a">DBNull/string/Number/Date</param>
        /// <param name="xDefault"></param>
        /// <returns></returns>
        public static int Object_int(object a, int xDefault = 0) {
            int rtn;
            return (Object_int_DBNull(a, out rtn, xDefault)) ? xDefault : rtn;
        }
        /// <summary>
        /// convert a into a DateTime object 
        /// </summary>
        /// <param name="a">DBNull/string/Date</param>
        /// <returns></returns>
        public static DateTime Object_dateTime(object a) {
            DateTime rr;
            // The missing flag is ignored because the out value already holds the fallback.
            Object_dateTime_DBNull(a, out rr);
            return rr;
        }
        /// <summary>
        /// to remove object in memory release
        /// </summary>
        /// <param name="obj"></param>
        public static void ReleaseObject(Object obj) {
            try {
                // Exceptions from releasing, such as passing an object that is not a COM object,
                // are swallowed. A full garbage collection is forced afterwards in every case.
                Marshal.ReleaseComObject(obj);
                obj = null;
            }
            catch {
                obj = null;
            }
            finally {
                GC.Collect();
            }
        }
    }
}
