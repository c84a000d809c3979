/*
 * Converts between bytes or ints and "space hex" text, where each value is written in hex and
 * values are separated by single spaces. From_string pulls the payload out of a
 * "hexspacestring:..." tagged value.
 */
using System;
using System.Text;
namespace RALVAVIK.Lib.Tools {
    public class ClsHexSpaceString {
        /// <summary>
        /// Convert a hexSpacestring into hexstring
        /// </summary>
        /// <param name="xInput">frStatus mat be loaded from DB</param>
        public static String From_string(String xInput) {
            String rtn = String.Empty;
            String[] items = xInput.Split(':');
            // The tag before the first ':' is matched without regard to case or surrounding
            // spaces. Any other tag gives an empty string.
            if (items[0].Trim().ToLower() == "hexspacestring") {
                return items[1].Trim();
            }
            else return String.Empty;
        }

        /// <summary>
        /// Writes up to len bytes from offset as two-digit uppercase hex joined by single spaces,
        /// e.g. "0A FF 01". It stops early at the end of the array.
        /// </summary>
        public static String From_byteArray(byte[] fr, int offset, int len) {
            StringBuilder sBuilder = new StringBuilder();
            for (int i = 0; i < len; i++) {
                if ((i + offset) > fr.GetUpperBound(0)) // + offset
                    break;
                String s3 = String.Format("{0:X2}", fr[i + offset]);
                if (sBuilder.Length == 0) {
                    sBuilder.Append(s3);
                }
                else {
                    sBuilder.Append(" " + s3);
                }
            }
            return sBuilder.ToString();
        }

        /// <summary>
        /// Expects a two-digit hex value every three characters. Rounding up lets the last value
        /// lack a trailing space: "0A FF 01" has 8 characters, 8/3 is 2 and 6 &lt; 8, so len is 3.
        /// fr must hold len bytes.
        /// </summary>
        public static int To_byteArray(byte[] fr, String xHexString) {
            String sHexString = xHexString.ToUpper();
            int len = sHexString.Length / 3;
            if (len * 3 < sHexString.Length) // don't use subLen!=0 for there is space " " as a terminator not a fixed charNum
                len++;
            for (int i = 0; i < len; i++) {
                fr[i] = (byte)Int32.Parse(sHexString.Substring(i * 3, 2), System.Globalization.NumberStyles.HexNumber);
            }
            return len;
        }
        /// <param name="dataWith_in_byte">default=2</param>
        public static String From_integerArray(int[] fr, int offset, int len, int dataWith_in_byte = 2) {
            StringBuilder sBuilder = new StringBuilder();

            string stemp = null;
            int ii = 0;
            while (ii < len) {
                try {
                    stemp = fr[ii + offset].ToString(String.Format("X{0}", dataWith_in_byte));
                    if (sBuilder.Length != 0) sBuilder.Append(" ");
                    sBuilder.Append("0x" + stemp);
                }
                catch {
                }
                ii += 1;
            }
            return sBuilder.ToString();
        }

        public static int To_integerArray(int[] fr, String xHexString) {
            int i = 0;
            // Every "0x" prefix is removed after upper-casing, and the text is split on single
            // spaces, so double spaces leave an empty item and Parse throws. fr must hold one slot
            // for each item.
            String[] items = xHexString.ToUpper().Replace("0X", "").Split(' ');
            int len = items.GetUpperBound(0) + 1;
            for (i = 0; i < len; i++) {
                fr[i] = Int32.Parse(items[i], System.Globalization.NumberStyles.HexNumber);
            }
            return len;
        }
    }
}
