/*
 * Parses a short register-address text such as "h12", "i5:3" or "h10.3:4" into a register type, a
 * register number and an optional bit field inside a 16-bit register. The base constructor only
 * cuts the text into its pieces and keeps them as strings. A subclass then turns those strings
 * into numbers, checks them, and calls Set_Mask to build the masks for the chosen bits. Valid
 * starts true and is cleared by the first step that fails. Diag and DiagDetail read the shared
 * state back as text.
 */
using RALVAVIK.Lib.Tools;
using System;
using System.Text;

namespace RALVAVIK.Lib.Comm.Modbus
{
    //register  address = [k]  k 為整數 1, 2, 3,...,n

    //register bit mapping = [k.bit]
    //  bit = L/H/LB/HB/1/2/3/4/5/6/7/8

    //range : register = [p:5], bitMap = [p.bit:4]

    //h: holding register, (write/read/放映讀取或設定值)
    //i: input register, (read only, input information) status/diag

    // Maddr format : 
    //  [hp:q.b:r]
    //  h: [hp:q.b:r] :  Holding register:from p for q, from b for r bit: 
    //  i: [iq:s.b:r] :  input regisrt: from q for s, from b for r bit
    //  u: unknown

    public abstract class MAddrDecoder: I_MAddr
    {
        /// <summary>
        /// The X-prefixed strings hold the raw pieces cut out by the constructor; a piece that is
        /// absent stays an empty string, not null.
        /// </summary>
        public string XAddrType { get; set; }
        public string XAddr { get; set; }
        public string XAddrRange { get; set; }
        public string XBitAddr { get; set; }
        public string XBitRange { get; set; }
        public string XMAddr { get; set; }

        public bool Valid{ get; set; }
        public RegType XRegType { get; set; }
        public int StartingRegister { get; set; }
        public int NoOfRegister { get; set; }
        public bool IsBitAddr { get; set; }
        public int BitPosition { get; set; }
        public int NoOfBit { get; set; }
        public string Addr { get; set; }
        /// <summary>
        /// Rebuilds a word address from the decoded type and register number with a lower-case
        /// prefix, e.g. hReg with StartingRegister 12 gives "h12"; any other type gives "u" plus
        /// the number.
        /// </summary>
        public string WordAddr { get {
                switch (XRegType)
                {
                    case RegType.hReg: return "h"+StartingRegister.ToString();
                    case RegType.iReg: return "i"+StartingRegister.ToString();
                    default: break;
                }
                return "u"+ StartingRegister.ToString();
            } }

        public int SelectMask { get; set; }
        public int DeSelectMask { get; set; }

        public int AddrNumber { get; set; }
        public int AddrRange { get; set; }

        /// <summary>
        /// Example: "h10.3:4" becomes "H10.3:4", so XAddrType "H", XAddr "10", XBitAddr "3" and
        /// XBitRange "4"; "i5:3" gives XAddrType "I", XAddr "5" and XAddrRange "3".
        /// </summary>
        public MAddrDecoder(string mAddr)
        {
            XAddrType = string.Empty;
            XAddr = string.Empty;
            XAddrRange = string.Empty;
            XBitAddr = string.Empty;
            XBitRange = string.Empty;

            Valid = true;

            try
            {
                // Because the whole text is upper-cased here, later code must compare type letters
                // and bit names without regard to case.
                XMAddr = mAddr.ToUpper(); // change all to upper:
                XAddrType = XMAddr.Substring(0, 1);

                string[] ss;
                string[] cc;

                string zz = XMAddr.Substring(1, XMAddr.Length - 1);

                ss = zz.Split('.');
                // When the text has no '.', Split returns one piece as long as zz, so the bit part
                // is skipped and XBitAddr stays empty.
                if (ss[0].Length != zz.Length)
                {
                    cc = ss[1].Split(':');
                    // A bit part without ':' only names a start bit, and its range stays empty.
                    if (cc[0].Length == ss[1].Length)
                    {
                        XBitAddr = ss[1];
                    }
                    else
                    {
                        XBitAddr = cc[0];
                        XBitRange = cc[1];
                    }
                }
                // The register part (before any '.') is split on ':' the same way to get the
                // register number and an optional register count.
                cc = ss[0].Split(':');
                if (cc[0].Length == ss[0].Length)
                {
                    XAddr = ss[0];
                }
                else
                {
                    XAddrRange = cc[1];
                    XAddr = cc[0];
                }
            }
            catch
            {
                // Null or empty input throws at ToUpper or Substring and ends up here, so the
                // object is marked invalid and its pieces stay empty.
                Valid = false;
            }
        }

        /// <summary>
        /// Must run after BitPosition and NoOfBit are set. The loop sums 2^p to get NoOfBit low
        /// ones; e.g. NoOfBit 4 and BitPosition 8 give aa 15, SelectMask 0x0F00 and DeSelectMask
        /// 0xF0FF.
        /// </summary>
        protected void Set_Mask()
        {
            // With no bit field, nothing is selected and the de-select mask keeps the whole word.
            if (NoOfBit == 0)
            {
                SelectMask = 0;
                DeSelectMask = 0xffff;
            }
            else
            {
                int aa = 0;
                for (int p = 0; p <= NoOfBit - 1; p++)
                {
                    aa = aa + (System.Convert.ToInt32(Math.Pow(2, p)));
                }
                SelectMask = (aa << BitPosition) & 0xffff ;
                DeSelectMask = (~SelectMask) & 0xffff;
            }
        }

        /// <summary>
        /// Produces one line, e.g. "H10.3:4     valid/h/10:0.3:4/bit
        /// addr/wordAddr:h10,/SelMask:0078/unSelMask:FF87".
        /// </summary>
        public string Diag
        {
            get {
                StringBuilder msg=new StringBuilder();
                msg.Append(XMAddr);
                if(Valid) msg.Append("     valid/");
                else msg.Append("     invalid/");
                switch (XRegType)
                {
                    case RegType.hReg: msg.Append("h"); break;
                    case RegType.iReg: msg.Append("i"); break;
                    case RegType.unknown: msg.Append("u"); break;
                    default: msg.Append("??"); break;
                }
                msg.Append($"/{StartingRegister}:{NoOfRegister}.{BitPosition}:{NoOfBit}/");
                if (IsBitAddr) msg.Append("bit addr");
                else msg.Append("NOT bit addr");


                msg.Append($"/wordAddr:{WordAddr},");
                msg.Append("/SelMask:"+ SelectMask.ToString("X4"));
                msg.Append("/unSelMask:"+ DeSelectMask.ToString("X4"));

                return msg.ToString();
            }
        }

        /// <summary>
        /// Adds a second line listing the raw parsed pieces, separated by '/', under the Diag line.
        /// </summary>
        public string DiagDetail
        {
            get
            {
                StringBuilder msg = new StringBuilder();
                msg.AppendLine(Diag);
                msg.AppendLine($"{Conv.NonBlank(XMAddr)}\t{Conv.NonBlank(XAddrType)}/{Conv.NonBlank(XAddr)}/{Conv.NonBlank(XAddrRange)}/{Conv.NonBlank(XBitAddr)}/{Conv.NonBlank(XBitRange)}");
                return msg.ToString();
            }
        }
    }

    /// <summary>
    /// Accepts a single register with an optional bit field; an address carrying a register count
    /// is rejected.
    /// </summary>
    public class B3_Maddr:MAddrDecoder
    {
        public B3_Maddr(string mAddr):base(mAddr)
        {
            // The checks run in order and each returns at once on failure, so later fields keep
            // their defaults once Valid has been cleared.
            if (Check_AddNum() != 0) return;
            if (Check_AddRange() != 0) return;
            if (Check_Bit() != 0) return;

            // XAddrType was upper-cased by the base, so it is lowered here to match "h" and "i";
            // any other letter is marked invalid.
            switch (XAddrType.ToLower())
            {
                case "h": 
                    XRegType = RegType.hReg;
                    StartingRegister = AddrNumber;
                    Set_Mask();
                    break;

                case "i": 
                    XRegType = RegType.iReg;
                    StartingRegister = AddrNumber;
                    Set_Mask();
                    break;

                default: XRegType = RegType.unknown;
                    Valid = false;
                    return;
            }

        }
        // ====================================================================
        // ====================================================================
        private int Check_AddNum()
        {
            // XAddr is empty when parsing failed or no number was given, so Convert.ToInt32 throws
            // and the address is marked invalid.
            try
            {
                AddrNumber = Convert.ToInt32(XAddr);
                return 0;
            }
            catch
            {
                Valid = false;
                return -1;
            }
        }

        private int Check_AddRange()
        {
            // Any register count such as "h5:3" is refused for this address form.
            if (XAddrRange.Length != 0)
            {
                Valid = false;
                return -1;
            }
            return 0;
        }

        // ====================================================================
        // ====================================================================
        private int Check_Bit()
        {
            int retVal = 0;

            try
            {
                // A bit part is either a byte name (L/LB for the low byte, H/HB for the high byte,
                // 8 bits each) or a numeric start bit with an optional bit count, defaulting to 1.
                IsBitAddr = XBitAddr.Length != 0;
                if (IsBitAddr)
                {
                    switch (XBitAddr.ToUpper())
                    {
                        case "L": BitPosition = 0; NoOfBit = 8; break;
                        case "LB": BitPosition = 0;NoOfBit = 8; break;
                        case "H": BitPosition = 8; NoOfBit = 8; break;
                        case "HB": BitPosition = 8; NoOfBit = 8; break;
                        default: 
                            BitPosition = System.Convert.ToInt32(XBitAddr);
                            if (XBitRange.Length == 0) NoOfBit = 1;
                            else NoOfBit = System.Convert.ToInt32(XBitRange);
                            break;
                    }
                }

                // The field must fit in 16 bits; e.g. "h10.12:5" gives 12+5 = 17 and is invalid,
                // while "h10.H" gives 8+8 = 16 and passes.
                if (BitPosition+NoOfBit>16)
                {
                    Valid = false;
                    return -1;
                }
            }
            catch
            {
                 Valid = false;
                retVal = -1;
            }
            return retVal;
        }
    }
}
