using System;
using System.Text;

namespace RALVAVIK.Lib.Tools {
    public class ClsHexString {
        /// <summary>
        /// Widens every byte to int and prints each as two hex digits, because a data width of 8
        /// gives 2 digits per value. For example {0x0A, 0xFF} becomes "0AFF".
        /// </summary>
        public static String From_byteArray(byte[] fr, int offset, int len) {
            int[] a = Array.ConvertAll(fr, Convert.ToInt32);
            return From_intArray(a, offset, len, 8);
        }

        /// <summary>
        /// Parses pairs of hex digits into fr and returns how many bytes were written, or -1 when
        /// the text holds a non-hex character. fr must be at least that long.
        /// </summary>
        public static int To_byteArray(byte[] fr, String xHexString) {
            Lib.Comm.ClsDataFrame_integer df = new Lib.Comm.ClsDataFrame_integer();
            df.Length = To_intArray(df.Frame, xHexString, 8);
            for (int i = 0; i < df.Length; i++) fr[i] = (byte)df.Frame[i];
            return df.Length;
        }

        public static String From_intArray(int[] fr, int offset, int len, int dataWidth = 16) {
            // Gives the hex digits per value: 16 bits gives 4 digits and 8 bits gives 2.
            int charLen = dataWidth / 4;
            var builder = new System.Text.StringBuilder();
            for (int i = 0; i < len; i++) {
                builder.Append(fr[i + offset].ToString(String.Format("X{0}", charLen)));
            }
            return (builder.ToString());
        }

        public static int To_intArray(int[] fr, String xHexString, int dataWidth = 16) {
            int rtn = -1;
            try {
                String sHexString = xHexString.ToUpper();
                int charLen = dataWidth / 4;
                // A leftover group shorter than charLen becomes one more value. For example "ABC"
                // at width 8 gives 0xAB and 0x0C and returns 2.
                int subLen = sHexString.Length % charLen;
                rtn = sHexString.Length / charLen;
                if (subLen != 0) rtn = rtn + 1;
                for (int i = 0; i < rtn; i++) {
                    if ((i + 1) == rtn & subLen != 0)
                        fr[i] = Int32.Parse(sHexString.Substring(i * charLen, subLen), System.Globalization.NumberStyles.HexNumber);
                    else
                        fr[i] = Int32.Parse(sHexString.Substring(i * charLen, charLen), System.Globalization.NumberStyles.HexNumber);
                }
            }
            catch { rtn = -1; }
            return rtn;
        }

        /// <summary>
        /// helper to converting when aHex is less than 0x10000,  mainly for logging and diag
        /// </summary>
        public static String From_int(int value) {
            // The width follows the magnitude: 5 gives "05", 0x1234 gives "1234", and anything
            // from 0x10000 up gives 8 digits.
            if (value < 0x100) return String.Format("{0:X2}", value);
            else if (value < 0x10000) return String.Format("{0:X4}", value);
            else return String.Format("{0:X8}", value);
        }
    }
}
