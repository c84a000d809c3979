/*
 * Static helpers for byte arrays: slices (forward or reversed), copies, equality, hex text for
 * logs, packing an int into bytes, and summing bytes. The hex text comes from ClsHexSpaceString,
 * so Diag and ToString use its two-digit, space-separated format.
 */
using System.Text;

namespace RALVAVIK.Lib.Tools {
    public class ByteArray {
        /// <summary>
        /// Copies length bytes starting at src_offset into a new array, keeping their order.
        /// </summary>
        public static byte[] Mid(byte[] src, int src_offset, int length) {
            byte[] data_out = new byte[length];
            for (int i = 0; i < length; i++) {
                data_out[i] = src[src_offset + i];
            }
            return data_out;
        }

        /// <summary>
        /// Copies the same slice as Mid but backwards: for src {1,2,3,4}, offset 1 and length 3, j
        /// is 3 and the result is {4,3,2}.
        /// </summary>
        public static byte[] MidReverse(byte[] src, int src_offset, int length) {
            byte[] data_out = new byte[length];
            int j = src_offset + length - 1;
            for (int i = 0; i < length; i++) {
                data_out[i] = src[j - i];
            }
            return data_out;
        }

        /// <summary>
        /// Copies length bytes from src into dest and returns length. An index fault on either
        /// array is caught and thrown again as a plain Exception that keeps only the message.
        /// </summary>
        public static int CopyData(byte[] dest, int dest_offset, int length, byte[] src, int src_offset) {
            int rr = -1;
            try {
                for (int i = 0; i < length; i++)
                    dest[i + dest_offset] = src[i + src_offset];
                rr = length;
            }
            catch (System.Exception ex) {
                rr = -1;
                throw new System.Exception(ex.Message);
            }
            return rr;
        }

        public static bool Equal(byte[] a, byte[] b) {
            // Arrays of different length are never equal, and the loop stops at the first byte
            // that differs.
            if (a.Length != b.Length) return false;
            bool rr = true;
            for (int i = 0; i < a.Length; i++) {
                if (a[i] != b[i]) {
                    rr = false;
                    break;
                }
            }
            return rr;
        }
        /// <summary>
        /// len/value in hex in space separated
        /// </summary>
        /// <param name="src"></param>
        /// <returns></returns>
        public static string Diag(byte[] src) {
            // Shows every byte of the array.
            return Diag(src, 0, src.Length);
        }
        /// <summary>
        /// len/value in hex in space separated
        /// </summary>
        /// <param name="src"></param>
        /// <returns></returns>
        public static string Diag(byte[] src, int offset, int length) {
            StringBuilder s1 = new StringBuilder();
            // The prefix is the length of the whole array even when only a slice is shown, so
            // offset 1 and length 2 of a 3-byte array gives "3/ FF 01".
            s1.Append(src.Length.ToString() + "/ ");
            s1.Append(ClsHexSpaceString.From_byteArray(src, offset, length));
            return s1.ToString();
        }

        public static string ToString(byte[] src) {
            return ToString(src, 0, src.Length);
        }

        public static string ToString(byte[] src, int offset, int length) {
            StringBuilder s1 = new StringBuilder();
            s1.Append(ClsHexSpaceString.From_byteArray(src, offset, length));
            return s1.ToString();
        }
        /// <summary>
        /// Splits src into dataWidth/8 bytes, starting from the lowest byte. With 0x1234 and width
        /// 16, big-endian gives {0x12,0x34} and little-endian gives {0x34,0x12}. The default width
        /// of 8 keeps only the low byte.
        /// </summary>
        public static byte[] FromInt(int src, int dataWidth = 8, bool isBigEndian = true) {
            int xx = src;
            int yy;
            byte[] rr = new byte[dataWidth / 8];
            for (int bb = 0; bb < dataWidth / 8; bb++) {
                // Takes the low byte, and the shift brings the next byte down for the next pass.
                yy = xx % 0x100;
                xx = xx >> 8;
                if (isBigEndian) rr[dataWidth / 8 - bb - 1] = (byte)yy;
                else rr[bb] = (byte)yy;
            }
            return rr;
        }

        public static int Sum(byte[] src, int offset = 0, int length = 0) {
            // A length of 0 means the bytes from offset to the end. The sum is a full int, not cut
            // to a byte, so {0xFF, 0x02} gives 257.
            if (length == 0) length = src.Length - offset;
            int sum = 0;
            for (int i = 0; i < length; i++) sum += src[i + offset];
            return sum;
        }
    }
}
