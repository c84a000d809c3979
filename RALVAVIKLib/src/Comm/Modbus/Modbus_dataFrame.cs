/*
 * Builds and checks Modbus RTU request frames on top of a ClsDataFrame buffer. Each command method
 * writes the device number, function code and big-endian fields into Frame, sets Length, appends a
 * CRC and stores the reply length it expects. Static helpers create a fresh wrapper per request
 * and return only the inner ClsDataFrame; the list helpers split long register spans into several
 * requests. After a reply arrives, the validation methods compare it with the sent frame: address,
 * function code, length and CRC.
 */
using RALVAVIK.Lib.Tools;

namespace RALVAVIK.Lib.Comm.Modbus
{
    public class Modbus_dataFrame
    {
        /// <summary>
        /// The single buffer is overwritten by every command call, so one instance holds one
        /// request at a time.
        /// </summary>
        private ClsDataFrame _df = new ClsDataFrame(256);
        public Modbus_dataFrame()
        {
            _df.DataFrameType = DataFrameType.Modbus;

        }
        public byte[] Frame { get => _df.Frame; set => _df.Frame = value; }
        public int Length { get => _df.Length; set => _df.Length = value; }

        public ClsDataFrame DataFrame
        { get => _df; set => _df = value; }

        public int Expected_reply_length
        {
            get => _df.Expected_reply_length;
            set => _df.Expected_reply_length = value;
        }

        public string Diagframe
        {
            get => _df.DiagFrame;
        }

        /// <summary>
        /// Uses the CRC helper's returned length as the new frame length.
        /// </summary>
        public void Add_crc()
        {
            _df.Length = ClsCRC.Append_crc(_df.Frame, _df.Length);
        }
        public bool Modbus_checkCRC()
        {
            return ClsCRC.Ck_crc(_df.Frame, _df.Length);
        }

        /// <summary>
        /// Reads the first two bytes of the current frame: the device address and then the function
        /// code.
        /// </summary>
        public byte Modbus_deviceNo()
        {
            return _df.Frame[0];
        }

        public byte Modbus_functionNo()
        {
            return _df.Frame[1];
        }

        /// <summary>
        /// Read holding registers (function 3): bytes 2-3 carry the start register and bytes 4-5
        /// the count, high byte first.
        /// </summary>
        public int Modbus_fun03_cmd(int xDeviceNo, int register, int registerNo)
        {
            _df.Frame[0] = (byte)xDeviceNo;
            _df.Frame[1] = 3;
            // Dividing and taking the remainder by 256 split the register number into high and low
            // bytes for values 0..65535.
            _df.Frame[2] = (byte)(register / 256);
            _df.Frame[3] = (byte)(register % 256);
            _df.Frame[4] = (byte)(registerNo >> 8);
            _df.Frame[5] = (byte)(registerNo & 0xff);
            _df.Length = 6;

            ClsCRC.Append_crc(_df);

            // A reply carries the address, function and byte-count bytes, two bytes per register
            // and a two-byte CRC; e.g. 10 registers give 10*2+3+2 = 25 bytes.
            _df.Expected_reply_length = registerNo * 2 + 3 + 2;

            return _df.Expected_reply_length;

        }

        /// <summary>
        /// The static forms use a throwaway wrapper so that callers get a ready frame without
        /// keeping an instance.
        /// </summary>
        public static ClsDataFrame Make_fun03_cmd(int xDeviceNo, int startingReg, int regLength)
        {
            Modbus_dataFrame ll=new Modbus_dataFrame();
            ll.Modbus_fun03_cmd(xDeviceNo, startingReg, regLength);
            return ll.DataFrame;
        }

        public static ClsDataFrame Modbus_fun03_cmd(Modbus_device dev, int startingReg, int regLength)
        {
            Modbus_dataFrame ll = new Modbus_dataFrame();
            ll.Modbus_fun03_cmd(dev.ModbusNo, startingReg, regLength);
            return ll.DataFrame;
        }

        /// <summary>
        /// Splits a long read into requests of at most maxRegPerMsg registers; e.g. 70 registers
        /// with 32 per message give requests of 32, 32 and 6 starting at startingReg, +32 and +64.
        /// </summary>
        public static System.Collections.Generic.List<ClsDataFrame> Modbus_fun03_cmds(Modbus_device dev, int startingReg, int regLength, int maxRegPerMsg = 32)
        {
            int p = 0;
            int pStarting = startingReg;
            System.Collections.Generic.List<ClsDataFrame> retLL=new System.Collections.Generic.List<ClsDataFrame>();

            while (regLength > 0)
            {
                // The strict "<" sends an exact multiple in full chunks, e.g. 64 gives 32 and 32,
                // with no empty last request; a length of zero or less gives an empty list.
                if ((p + maxRegPerMsg < regLength))
                {
                    Modbus_dataFrame ll = new Modbus_dataFrame();
                    ll.Modbus_fun03_cmd(dev.ModbusNo, pStarting, maxRegPerMsg);
                    retLL.Add(ll.DataFrame);

                    p = p + maxRegPerMsg;
                    pStarting = pStarting + maxRegPerMsg;
                }
                else
                {
                    Modbus_dataFrame ll = new Modbus_dataFrame();
                    ll.Modbus_fun03_cmd(dev.ModbusNo, pStarting, regLength - p);
                    retLL.Add(ll.DataFrame);
                    break;
                }

            }
            return retLL;
        }

        /// <summary>
        /// Read input registers (function 4) uses the same layout and the same expected reply
        /// length as function 3.
        /// </summary>
        public int Modbus_fun04_cmd(int xDeviceNo, int register, int registerNo)
        {
            _df.Frame[0] = (byte)xDeviceNo;
            _df.Frame[1] = 4;
            _df.Frame[2] = (byte)(register / 256);
            _df.Frame[3] = (byte)(register % 256);
            _df.Frame[4] = (byte)(registerNo >> 8);
            _df.Frame[5] = (byte)(registerNo & 0xff);
            _df.Length = 6;

            ClsCRC.Append_crc(_df);

            _df.Expected_reply_length = registerNo * 2 + 3 + 2;

            return _df.Expected_reply_length;

        }
        /// <summary>
        /// Write single coil (function 5): the coil number and value go in bytes 2-5, high byte
        /// first.
        /// </summary>
        public int Modbus_fun05_cmd(int xDeviceNo, int xCoilNumber, int xCoilValue)
        {
            _df.Frame[0] = (byte)xDeviceNo;
            _df.Frame[1] = 5;
            _df.Frame[2] = (byte)(xCoilNumber / 256);
            _df.Frame[3] = (byte)(xCoilNumber % 256);
            _df.Frame[4] = (byte)(xCoilValue >> 8);
            _df.Frame[5] = (byte)(xCoilValue & 0xff);
            _df.Length = 6;

            ClsCRC.Append_crc(_df);

            // The reply to functions 5 and 6 repeats the 6 request bytes plus the CRC, so it is 8
            // bytes.
            _df.Expected_reply_length = 8;

            return _df.Expected_reply_length;
        }

        public static ClsDataFrame Make_fun06_cmd(int xDeviceNo, int startingRegister, int registerValue)
        {
            Modbus_dataFrame o = new Modbus_dataFrame();
            o.Modbus_fun06_cmd(xDeviceNo, startingRegister,registerValue);
            return o.DataFrame;
        }

        /// <summary>
        /// Write single register (function 6): the register number and value take two bytes each,
        /// high byte first.
        /// </summary>
        public int Modbus_fun06_cmd(int xDeviceNo, int startingRegister, int registerValue)
        {
            _df.Frame[0] = (byte)xDeviceNo;
            _df.Frame[1] = 6;
            _df.Frame[2] = (byte)(startingRegister / 256);
            _df.Frame[3] = (byte)(startingRegister % 256);
            _df.Frame[4] = (byte)(registerValue >> 8);
            _df.Frame[5] = (byte)(registerValue & 0xff);
            _df.Length = 6;

            ClsCRC.Append_crc(_df);

            _df.Expected_reply_length = 8;

            return _df.Expected_reply_length;

        }

        // xSlaveAddress + Function code + register address(2Bytes) + 寫入 register 數目(2Bytes)+寫入 byte 數目(1Byte)+寫入的資料(2*No_of_registers)+ check sum 
        public static ClsDataFrame Modbus_fun10_cmd(Modbus_device dev, int startingReg, int regLength)
        {
            // The values are taken from the device's holding-register copy, so that copy must be
            // updated before the frame is built.
            ClsDataFrame_integer values = dev.Get_HRegs(startingReg, regLength);
            Modbus_dataFrame ll = new Modbus_dataFrame();
            ll.Modbus_fun10_cmd(dev.ModbusNo, startingReg, values);
            return ll.DataFrame;
        }

        /// <summary>
        /// Splits a write the same way as Modbus_fun03_cmds and reads each chunk's values from the
        /// device just before building its frame.
        /// </summary>
        public static System.Collections.Generic.List<ClsDataFrame> Modbus_fun10_cmds(Modbus_device dev, int startingReg, int regLength,int maxRegPerMsg=32)
        {
            int p = 0;
            int pStarting = startingReg;
            System.Collections.Generic.List<ClsDataFrame> retLL = new System.Collections.Generic.List<ClsDataFrame>();

            while (regLength > 0)
            {
                if ((p + maxRegPerMsg < regLength))
                {
                    ClsDataFrame_integer values = dev.Get_HRegs(pStarting, maxRegPerMsg);
                    Modbus_dataFrame ll = new Modbus_dataFrame();
                    ll.Modbus_fun10_cmd(dev.ModbusNo, pStarting, values);
                    retLL.Add(ll.DataFrame);

                    p = p + maxRegPerMsg;
                    pStarting = pStarting + maxRegPerMsg;
                }
                else
                {
                    ClsDataFrame_integer values = dev.Get_HRegs(pStarting, regLength-p);
                    Modbus_dataFrame ll = new Modbus_dataFrame();
                    ll.Modbus_fun10_cmd(dev.ModbusNo, pStarting, values);
                    retLL.Add(ll.DataFrame);
                    break;
                }

            }
            return retLL;
        }

        // xSlaveAddress + Function code + reg Addr(2Bytes)+ register count(2Bytes) + 寫入 byte 數目(1Byte)+寫入的資料(2*No_of_registers)+ check sum 
        public int Modbus_fun10_cmd(int xDeviceNo, int startingRegister, ClsDataFrame_integer registersValue)
        {
            // Byte 6 holds the data byte count, and the data follows from byte 7 with each
            // register high byte first.
            _df.Frame[0] = (byte)xDeviceNo;
            _df.Frame[1] = 0x10;
            _df.Frame[2] = (byte)(startingRegister / 256);
            _df.Frame[3] = (byte)(startingRegister % 256);
            _df.Frame[4] = (byte)(registersValue.Length / 256);
            _df.Frame[5] = (byte)(registersValue.Length % 256);
            // The count is stored in a single byte and Length is derived from that byte below.
            _df.Frame[6] = (byte)(registersValue.Length * 2);
            for (int i = 0; i <= registersValue.Length - 1; i++)
            {
                _df.Frame[7 + i * 2] = (byte)(registersValue.Frame[i] >> 8);
                _df.Frame[8 + i * 2] = (byte)(registersValue.Frame[i] & 0xff);
            }

            // Example: 3 registers make Frame[6] 6, so the length before the CRC is 7+6 = 13.
            _df.Length = 7 + _df.Frame[6]; 

            ClsCRC.Append_crc(_df);

            _df.Expected_reply_length = 8;

            return _df.Expected_reply_length;
        }


        // xSlaveAddress + Function code + reg address(2Bytes)+ register count(2Bytes) + 寫入 byte 數目(1Byte)+ 寫入的資料(2) + check sum 
        public int Modbus_fun10_cmd(int xDeviceNo, int startingRegister, int registerValue)
        {
            // Single-register form of function 0x10 with the count fixed at 1 and the byte count
            // fixed at 2, giving 9 bytes before the CRC.
            _df.Frame[0] = (byte)xDeviceNo;
            _df.Frame[1] = 0x10;
            _df.Frame[2] = (byte)(startingRegister / 256);
            _df.Frame[3] = (byte)(startingRegister % 256);
            _df.Frame[4] = 0x0;
            _df.Frame[5] = 0x1;
            _df.Frame[6] = 2;
            _df.Frame[7] = (byte)(registerValue >> 8);
            _df.Frame[8] = (byte)(registerValue & 0xff);
            _df.Length = 7 + _df.Frame[6];

            ClsCRC.Append_crc(_df);

            _df.Expected_reply_length = 8;

            return _df.Expected_reply_length;

        }



        /// <summary>
        /// Treats this instance as the received frame and txFrame as the request it answers.
        /// </summary>
        public bool Modbus_validReply(Modbus_dataFrame txFrame)
        {
            // A request to address 0 (the Modbus broadcast address) skips the address match.
            if (txFrame.DataFrame.Frame[0] != 0x0)
            {
                if (_df.Frame[0] != txFrame.DataFrame.Frame[0]) return false;
            }

            if (_df.Frame[1] != txFrame.DataFrame.Frame[1]) return false;
            // A reply whose length differs from the expected one is rejected, including a short
            // exception reply.
            if (_df.Length != txFrame.Expected_reply_length) return false;
            if (!Modbus_checkCRC()) return false;

            return true;
        }
        /// <summary>
        /// Same checks as the overload above, taking the request as a bare ClsDataFrame.
        /// </summary>
        public bool Modbus_validReply(ClsDataFrame txFrame)
        {
            if (txFrame.Frame[0] != 0x0)
            {
                if (_df.Frame[0] != txFrame.Frame[0]) return false;
            }

            if (_df.Frame[1] != txFrame.Frame[1]) return false;
            if (_df.Length != txFrame.Expected_reply_length) return false;
            if (!Modbus_checkCRC()) return false;

            return true;
        }
        /// <summary>
        /// Reads the last byte as the high byte and the byte before it as the low byte, which
        /// matches the low-byte-first order of the CRC in the frame.
        /// </summary>
        public static int Extract_crc(ClsDataFrame df)
        {
            int p = df.Frame[df.Length - 1];
            int n = df.Frame[df.Length - 2];

            return p*256 + n;
        }

/// <summary>
/// rxFrame: rx frame
/// </summary>
/// <param name="rxFrame"></param>
        public bool Xverify(ClsDataFrame rxFrame)
        {
            // Uses this instance's frame as the sent request.
            return Xverify(_df,rxFrame);
        }

        /// <summary>
        /// txFraem : to be compared to : rxFrame
        /// </summary>
        public static bool Xverify(ClsDataFrame txframe, ClsDataFrame rxFrame)
        {
            // Same checks as Modbus_validReply, but the received frame is passed in and its CRC is
            // checked directly.
            if (txframe.Frame[0] != 0x0)
            {
                if (txframe.Frame[0] != rxFrame.Frame[0]) return false;
            }

            if (txframe.Frame[1] != rxFrame.Frame[1]) return false;
            if (txframe.Expected_reply_length != rxFrame.Length) return false;
            if (!ClsCRC.Ck_crc(rxFrame)) return false;

            return true;
        }
    }

}
