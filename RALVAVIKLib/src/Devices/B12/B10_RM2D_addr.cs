/*
 * Maps the two RM2 control byte addresses, Q3.HB and Q3.LB, to the matching status byte, enable
 * bit and done bit address strings, written in the named-bit forms that B10_Maddr accepts.
 */
namespace RALVAVIK.Lib.Devices.B12
{
    /// <summary>
    /// Help to decode the special address for RM2 module
    /// 
    /// </summary>
    public class B10_RM2D_addr
    {
        public bool Valid { get; set; }
        public string StatusAddr { get; set; }
        public string EnbitAddr { get; set; }
        public string DnBitAddr { get; set; }
        public B10_RM2D_addr(string ctrlAddr)
        {
            Valid = true;

            switch (ctrlAddr)
            {
                case "Q3.HB":
                    StatusAddr = "R3.HB";
                    EnbitAddr = "Q3.HEN";
                    DnBitAddr = "R3.HDN";
                    break;
                case "Q3.LB":
                    StatusAddr = "R3.LB";
                    EnbitAddr = "Q3.LEN";
                    DnBitAddr = "R3.LDN";
                    break;

                // Any other control address leaves Valid false and all three address strings null.
                default:
                    Valid = false;
                    break;

            }


        }
    }
}
