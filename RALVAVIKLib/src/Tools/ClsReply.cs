/*
 * BitOperation reads, sets, clears and toggles one bit of an int and shows it in binary. ClsReply
 * carries a status and message result that starts out failed. Callers set Status to 0 or higher on
 * success.
 */
namespace RALVAVIK.Lib.Tools {
    public class BitOperation {
        /// <param name="a">32 bit integer</param>
        public static int BitValue(int a, int bitNo) {
            // The shift count is masked to its low five bits by C#, so bitNo 32 acts like bit 0.
            if ((a & (1 << bitNo)) != 0) return 1;
            return 0; 
        }
        public static int ToggleBitValue(int a, int bitNo) {
            int rtn;
            if (BitValue(a, bitNo) == 1)
                rtn = a & ~(1 << bitNo);
            else
                rtn = a | (1 << bitNo);
            return rtn;
        }
        /// <summary>
        /// Any non-zero v sets the bit, and only 0 clears it.
        /// </summary>
        public static int SetBitValue(int a, int bitNo, int v) {
            int rtn;
            if (v == 0)
                rtn = a & ~(1 << bitNo);
            else
                rtn = a | (1 << bitNo);
            return rtn;
        }
        public static string BitStr(int a) {
            // The binary text has no leading zeros, and a negative value shows all 32 bits.
            return System.Convert.ToString(a,2);
        }
    }
    public class ClsReply {
        public int Status { get; set; }
        public bool IsFail { get { return (Status < 0); } }
        /// <summary>
        /// IsOK and IsFail depend only on the sign of Status, so any value of 0 or more counts as
        /// success.
        /// </summary>
        public bool IsOK { get { return (Status >= 0); } }
        public string Msg { get; set; }
        public ClsReply() {
            Status = -1;
            Msg = string.Empty;
        }
    }
}
