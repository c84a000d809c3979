/*
 * Decodes one serial-port setup byte into baud rate, parity and stop bits, and into display
 * strings for each. The speed code is in the low four bits, parity in bits 4–5 and stop bits in
 * bits 6–7. Each getter works this out again from Com_byte on every read, so a later change to
 * Com_byte changes every result. ComPortInfo_shortForm joins the parts and always reports 8 data
 * bits.
 */
namespace RALVAVIK.Lib.Devices
{
    public class ClsComByte
    {
        public int Com_byte { get; set; }
        /// <summary>
        /// Keeps only the low nibble, e.g. Com_byte 0x2C gives 0x0C, which maps to 115200.
        /// </summary>
        public int Speed { get { return Com_byte & 0x0f; } }
        /// <summary>
        /// Only codes 0x00, 0x01, 0x02, 0x04, 0x08 and 0x0C have a rate; any other code, e.g. 0x03,
        /// falls back to 9600 here, while SpeedDisplay shows "undefined" for the same code.
        /// </summary>
        public int Speed_for_comport
        {
            get
            {
                switch (Speed)
                {
                    case 0x00:
                        return 2400;
                    case 0x01:
                        return 4800;
                    case 0x02:
                        return 9600;
                    case 0x04:
                        return 19200;
                    case 0x08:
                        return 38400;
                    case 0x0c:
                        return 115200;
                }
                return 9600;
            }
        }
        /// <summary>
        /// Same code table as Speed_for_comport, but 115200 is shown with a thousands comma and
        /// unknown codes give "undefined".
        /// </summary>
        public string SpeedDisplay
        {
            get
            {
                switch (Speed)
                {
                    case 0x00:
                        return "2400";
                    case 0x01:
                        return "4800";
                    case 0x02:
                        return "9600";
                    case 0x04:
                        return "19200";
                    case 0x08:
                        return "38400";
                    case 0x0c:
                        return "115,200";
                }
                return "undefined";
            }
        }

        /// <summary>
        /// Masks the top two bits and shifts them down, e.g. 0x80 gives 2, shown as "2 stopBit".
        /// The result is always 0–3 and each of those has a case, so the "undefined" fallbacks
        /// below are not reached.
        /// </summary>
        public int StopBit { get { return (Com_byte & 0xc0) >> 6; } }

        public string StopBitDisplay
        {
            get
            {
                switch (StopBit)
                {
                    case 0x00:
                        return "1 stopBit";
                    case 0x01:
                        return "0.5 stopBit";
                    case 0x02:
                        return "2 stopBit";
                    case 0x03:
                        return "1.5 stopBit";
                }
                return "undefined";
            }

        }

        public string StopBitDisplay_shortForm
        {
            get
            {
                switch (StopBit)
                {
                    case 0x00:
                        return "1";
                    case 0x01:
                        return "0.5";
                    case 0x02:
                        return "2";
                    case 0x03:
                        return "1.5";
                }
                return "undefined";
            }

        }
        /// <summary>
        /// Masks bits 4–5, e.g. 0x30 gives 3, which is odd parity. The value 1 has no case and so
        /// shows as "undefined parity" or "U".
        /// </summary>
        public int ParityBit { get { return (Com_byte & 0x30) >> 4; } }
        public string ParityBitDisplay
        {
            get
            {
                switch (ParityBit)
                {
                    case 0x00:
                        return "none parity";
                    case 0x02:
                        return "even parity";
                    case 0x03:
                        return "odd parity";
                }
                return "undefined parity";
            }
        }

        public string ParityBitDisplay_shortForm
        {
            get
            {
                switch (ParityBit)
                {
                    case 0x00:
                        return "N";
                    case 0x02:
                        return "E";
                    case 0x03:
                        return "O";
                }
                return "U";
            }
        }


        /// <summary>
        /// For Com_byte 0x02 this gives "9600/8/N/1"; for 0x0C it gives "115,200/8/N/1", with the
        /// comma from SpeedDisplay.
        /// </summary>
        public string ComPortInfo_shortForm
        {
            get
            {
                return this.SpeedDisplay + "/8/" + this.ParityBitDisplay_shortForm + "/" + this.StopBitDisplay_shortForm;
            }
        }
        public ClsComByte(int com_byte)
        {
            // Only the low byte is kept, e.g. 0x1C2 becomes 0xC2. Setting Com_byte directly skips
            // this mask, but each getter masks its own bits anyway.
            Com_byte = com_byte & 0xff;
        }

    }
}
