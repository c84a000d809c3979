/*
 * Parses a B10 device address such as Q3, R3.HB or Q3.16/8 into a holding-register number, a bit
 * position and a bit count, using the parts held by the base MAddrDecoder (XAddr, XAddrType,
 * XAddrRange, XBitAddr, XBitRange). The constructor runs Check_AddNum, Check_AddRange and
 * Check_Bit in that order, stops at the first failure, and then maps the type letter to a
 * register. Each Q or R number covers two consecutive 16-bit registers, so bit positions run 0–31,
 * and positions above 15 are moved into the second register before Set_Mask runs.
 */
using RALVAVIK.Lib.Comm.Modbus;
using System;

namespace RALVAVIK.Lib.Devices.B12
{
    //每B10_Maddr代表地址,及其 word based reg 統一化和 bit level 判斷式. 半包含英文敘述，
    //EX: 
    // Q,R,X:16 16bit
    //Q,R,X:16.0 -16.15
    //Q.0, Q.0/8, Q.15/1
    //Q.LB, Q.HB -->(Q.0 -Q.15/8) , Q.16 - Q.31/8
    //Q.len, Q.lDN
    public class B10_Maddr : MAddrDecoder
    {
        /// <summary>
        /// Create a new MADDR
        /// </summary>
        /// <param name="mAddr"></param>
        public B10_Maddr(string mAddr)
            : base(mAddr)
        {
       
            // Each check sets Valid to false and returns -1 when it fails, so the later steps are
            // skipped and this class never assigns the register fields.
            if (Check_AddNum() != 0) return;
            //地址型態:Q,R...
            if (Check_AddRange() != 0) return;

            //Bit Range: ...Q.0-Q.15,
            if (Check_Bit() != 0) return;

            switch (XAddrType)
            {
                case "R":
                    XRegType = RegType.hReg;
                    // Example: R3.HB gives register 3*2+16 = 22, and HB sets bit 16, so the
                    // address moves to register 23, bit 0. Q addresses use the same two-register
                    // layout without the 16 offset.
                    StartingRegister = AddrNumber * 2 + 16;
                    if (IsBitAddr && (BitPosition > 15))
                    {
                        StartingRegister++;
                        BitPosition -= 16;

                    }
                    Set_Mask();
                    break;
                case "Q":
                    XRegType = RegType.hReg;
                    StartingRegister = AddrNumber * 2;
                    if (IsBitAddr && (BitPosition > 15))
                    {
                        StartingRegister++;
                        BitPosition -= 16;

                    }
                    Set_Mask();
                    break;
                // Any type letter other than Q or R is rejected.
                default:
                    Valid = false;
                    break;
            }

        }
        /// <summary>
        /// Check AddNum
        /// </summary>
        /// <returns></returns>
        private int Check_AddNum()
        {
            int xRtn = 0;
            try
            {
                AddrNumber = Convert.ToInt32(XAddr);
                // Numbers above 31 fail, so with 31 as the top, Q registers reach 63 and R
                // registers reach 79. Non-numeric text makes Convert.ToInt32 throw, and the catch
                // turns that into a failure.
                if (AddrNumber > 31)
                {
                    Valid = false;
                    xRtn = -1;
                }
            }
            catch
            {
                Valid = false;
                xRtn = -1;
            }
            return xRtn;
        }

        /// <summary>
        /// Check AddrRange
        /// </summary>
        /// <returns></returns>
        private int Check_AddRange()
        {
            // Address ranges are not supported here, so any range text makes the address invalid.
            if (XAddrRange.Length != 0)
            {
                Valid = false;
                return -1;

            }
            return 0;
        }

        /// <summary>
        /// Check Bit BitRange
        /// </summary>
        /// <returns></returns>
        private int Check_Bit()
        {
            int xRtn = 0;
            try
            {
                IsBitAddr = XBitAddr.Length != 0;
                
                if (IsBitAddr)
                {
                    // Named bits: LB and HB are the low and high bytes of the 32-bit pair. LEN and
                    // LDN both select bit 15, and HEN and HDN both select bit 31, one bit each.
                    switch (XBitAddr)
                    {
                        case "LB":
                            BitPosition = 0;
                            NoOfBit = 8;
                            break;

                        case "HB":
                            BitPosition = 16;
                            NoOfBit = 8;
                            break;
                        case "LEN":
                            BitPosition = 15;
                            NoOfBit = 1;
                            break;
                        case "HEN":
                            BitPosition = 31;
                            NoOfBit = 1;
                            break;
                        case "LDN":
                            BitPosition = 15;
                            NoOfBit = 1;
                            break;
                        case "HDN":
                            BitPosition = 31;
                            NoOfBit = 1;
                            break;
                        default:
                            // A numeric bit such as 4/8 means start at bit 4 and take 8 bits;
                            // without a range, one bit is used.
                            BitPosition = Convert.ToInt32(XBitAddr);
                            if (XBitRange.Length == 0) NoOfBit = 1; else NoOfBit = Convert.ToInt32(XBitRange);
                            break;

                    }


                }
                // The field must fit within 32 bits: 28/8 ends at 36 and is rejected, while 24/8
                // ends at 32 and passes.
                if ((BitPosition + NoOfBit) > 32)
                {
                    Valid = false;
                    return -1;
                }
            }
            catch
            {
                Valid = false;
                xRtn = -1;
            }
            return xRtn;
        }
    }
}
