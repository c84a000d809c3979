/*
 * Simulates or monitors one Modbus station on a shared line, keeping its holding registers, input
 * registers and coils in the HReg, IReg and Coil arrays of the base Modbus_device. Each received
 * frame goes to ProcessCmd, which picks a handler by function code; the handler checks the frame,
 * updates the arrays and, when the role allows, builds a response in the returned Slave_reply. A
 * copy of each result is kept in _last_reply, and the next frame is read against it: a read reply
 * is applied only right after its command and uses that command's start address, so frames must be
 * fed in the order they arrive. DeviceRole selects whether responses are built and whether Bxn
 * frames are handled.
 */
using Lib.Comm.Modbus.Bxn;
using RALVAVIK.Lib.Comm.Modbus.Bxn;
using RALVAVIK.Lib.Tools;
using System;

namespace RALVAVIK.Lib.Comm.Modbus
{
    // slave simulation
    public class Bxn_devices : Modbus_device
    {
        /// <summary>
        /// Both flags are set only by the DeviceRole setter. Monitor roles leave _isReply false, so
        /// handlers validate and update the arrays without building responses.
        /// </summary>
        bool _isReply;
        bool _isBxnMode;   // true: Bxn, false: standard
        /// <summary>
        /// Snapshots filled by SaveLastState; HReg_last and IReg_last both use the single register
        /// count given to the constructor.
        /// </summary>
        public int[] HReg_last { get; set; }
        public int[] IReg_last { get; set; }
        public int[] Coil_last { get; set; }

        /// <summary>
        /// Role to flags: Bxn_dest_monitor and Bxn_src_monitor listen in Bxn mode,
        /// Bxn_dest_simulation replies in Bxn mode, and Std_monitor only listens. Any other role,
        /// Std_simulation included, replies in standard mode.
        /// </summary>
        public DeviceRole_enum DeviceRole {
            get { return _deviceRole; }
            set {
                _deviceRole = value;
                switch (_deviceRole)
                {
                    case DeviceRole_enum.Bxn_dest_monitor:
                        _isReply = false;
                        _isBxnMode = true;
                        break;

                    case DeviceRole_enum.Bxn_dest_simulation:
                        _isReply = true;
                        _isBxnMode = true;
                        break;

                    case DeviceRole_enum.Bxn_src_monitor:
                        _isReply = false;
                        _isBxnMode = true;
                        break;

                    case DeviceRole_enum.Std_monitor:
                        _isReply = false;
                        _isBxnMode = false;
                        break;

                    default:
                        _isReply = true;
                        _isBxnMode = false;
                        break;
                }
            }
        }
        public bool IsBxnMode { get { return _isBxnMode; } }
        public bool IsReply { get { return _isReply; } }
        public BxnSendQueue SendMsgQueue { get; set; }

        public Slave_reply Last_reply { get { return _last_reply; } }
        /// <summary>
        /// Reference returned by Last_reply; ProcessCmd replaces it with a fresh copy after every
        /// frame.
        /// </summary>
        Slave_reply _last_reply = new Slave_reply();
        DeviceRole_enum _deviceRole = DeviceRole_enum.Std_monitor;

        /// <summary>
        /// The same register count sizes both holding and input registers in the base call. The
        /// role is set through the property rather than the field, so _isReply and _isBxnMode match
        /// the initial Std_monitor role.
        /// </summary>
        public Bxn_devices(byte stationNo, int xNumOfRegister, int xNumOfCoil, BxnSendQueue xSendMsgQueue) : base(stationNo, xNumOfRegister, xNumOfRegister, xNumOfCoil)
        {
            HReg_last = new int[xNumOfRegister];
            IReg_last = new int[xNumOfRegister];
            Coil_last = new int[xNumOfCoil];
            DeviceRole = DeviceRole_enum.Std_monitor;
            SendMsgQueue = xSendMsgQueue;
        }

        /// <summary>
        /// Parses the address text with B3_Maddr and reads a holding or input register; an invalid
        /// address or any other register type gives null. For a bit address only the bit at
        /// BitPosition is returned, as produced by BitOperation.BitValue.
        /// </summary>
        public int? ReadRegister(string x_mAddr)
        {
            B3_Maddr addr = new B3_Maddr(x_mAddr);
            if (!addr.Valid) return null;
            int v;
            switch (addr.XRegType)
            {
                case RegType.hReg:
                    v = HReg[addr.StartingRegister];
                    break;
                case RegType.iReg:
                    v = IReg[addr.StartingRegister];
                    break;
                default:
                    return null;
            }
            if (addr.IsBitAddr)
                v = BitOperation.BitValue(v, addr.BitPosition);
            return v;
        }

        public bool WriteRegister(string x_mAddr, int xValue)
        {
            B3_Maddr addr = new B3_Maddr(x_mAddr);
            if (!addr.Valid) return false;
            // A bit write changes one bit by reading the register, modifying it and writing it
            // back, leaving the other bits as they were. A bit address spanning more than one bit
            // is refused.
            if (addr.IsBitAddr)
            {
                if (addr.NoOfBit > 1) return false;
                int v, v1;
                switch (addr.XRegType)
                {
                    case RegType.hReg:
                        v = HReg[addr.StartingRegister];
                        v1 = BitOperation.SetBitValue(v, addr.BitPosition, xValue);
                        HReg[addr.StartingRegister] = v1;
                        break;
                    case RegType.iReg:
                        v = IReg[addr.StartingRegister];
                        v1 = BitOperation.SetBitValue(v, addr.BitPosition, xValue);
                        IReg[addr.StartingRegister] = v1;
                        break;
                    default:
                        return false;
                }
            }
            else
                switch (addr.XRegType)
                {
                    case RegType.hReg:
                        HReg[addr.StartingRegister] = xValue;
                        break;
                    case RegType.iReg:
                        IReg[addr.StartingRegister] = xValue;
                        break;
                    default:
                        return false;
                }
            return true;
        }

        /// <summary>
        /// Copies HRegSize, IRegSize and CoilSize elements, so these sizes must not exceed the
        /// arrays allocated in the constructor.
        /// </summary>
        public void SaveLastState()
        {
            Array.Copy(HReg, HReg_last, HRegSize);
            Array.Copy(IReg, IReg_last, IRegSize);
            Array.Copy(Coil, Coil_last, CoilSize);
        }


        /// <summary>
        /// A standard frame is accepted only with a good CRC, a function other than Fun_67 or
        /// Fun_68, and byte 0 equal to this station; address 0 is not accepted here.
        /// </summary>
        public bool Valid_stdMsg(ClsDataFrame fr)
        {
            if (!ClsCRC.Ck_crc(fr)) return false;
            if (BxnMsg.IsBxnMsg(fr)) return false;
            return fr.Frame[0] == ModbusNo;
        }

        /// <summary>
        /// Checks run in order and the first decisive one wins: CRC, then role, then Bxn function;
        /// enable and disable frames are accepted before the mode and address checks. A source
        /// monitor matches on byte 2, the source station, so it sees frames its own station sent;
        /// other roles accept byte 0 equal to this station or 0.
        /// </summary>
        public bool Valid_bxnMsg(ClsDataFrame fr)
        {
            if (!ClsCRC.Ck_crc(fr)) return false;
            if (DeviceRole == DeviceRole_enum.Std_monitor || DeviceRole == DeviceRole_enum.Std_simulation) return false;  // modbus station can't receive bxnMsg
            if (!BxnMsg.IsBxnMsg(fr)) return false;
            if (BxnMsg.Is_enable_disable_BxnMsg(fr)) return true;    // enable/disable bxn cmd
            if (!IsBxnMode) return false;                       // bypass normal message 
            if (DeviceRole == DeviceRole_enum.Bxn_src_monitor) return fr.Frame[2] == ModbusNo;
            if (fr.Frame[0] == 0) return true;          // broadcasting message
            return fr.Frame[0] == ModbusNo;
        }

        public Slave_reply ProcessCmd(ClsDataFrame fr)
        {
            Slave_reply reply = new Slave_reply();
            try
            {
                // Each case tells command from reply by the frame alone or by the previous frame,
                // because both directions share the function code.
                switch (fr.Frame[1])
                {
                    // A coil read reply is address, function, byte count, data and two CRC bytes,
                    // so its length is byte count + 5. A reply with 2 data bytes is 7 long; any
                    // other length is taken as the command.
                    case Bxn.Modbus_Functions.Fun_1:
                        if (fr.Length == fr.Frame[2] + 5)
                            Cmd01_reply(fr, reply);
                        else
                            Cmd01_cmd(fr, reply);
                        break;
                    // A read command is 8 bytes: address, function, two-byte start, two-byte count
                    // and CRC. Any other length is handled as the reply.
                    case Bxn.Modbus_Functions.Fun_3:
                        if (fr.Length == 8)
                            Cmd03_cmd(fr, reply);
                        else
                            Cmd03_reply(fr, reply);
                        break;

                    case Bxn.Modbus_Functions.Fun_4:
                        if (fr.Length == 8)
                            Cmd04_cmd(fr, reply);
                        else
                            Cmd04_reply(fr, reply);
                        break;

                    case Bxn.Modbus_Functions.Fun_5:
                        // The reply echoes the command, so a frame right after a write command is
                        // its reply.
                        if (_last_reply.LastFunction == Modbus_Functions.Fun_5_cmd)
                            Cmd05_reply(fr, reply);
                        else
                            Cmd05_cmd(fr, reply);
                        break;

                    case Bxn.Modbus_Functions.Fun_6:
                        if (_last_reply.LastFunction == Modbus_Functions.Fun_6_cmd)
                            Cmd06_reply(fr, reply);
                        else
                            Cmd06_cmd(fr, reply);
                        break;

                    // Here the test is reversed: the write-multiple reply is the fixed 8-byte
                    // frame built in Cmd16_cmd, while the command carries data and is longer.
                    case Bxn.Modbus_Functions.Fun_16:
                        if (fr.Length == 8)
                            Cmd16_reply(fr, reply);
                        else
                            Cmd16_cmd(fr, reply);
                        break;
                    // Bxn requests are validated once here and then routed by the sub-function in
                    // byte 5; any other sub-function leaves the reply as created.
                    case Bxn.Modbus_Functions.Fun_67:
                        if (Valid_bxnMsg(fr))
                        {
                            switch (fr.Frame[5])
                            {
                                case Bxn.Modbus_Functions.Fun16:
                                    Cmd67_10_cmd(fr, reply);
                                    break;

                                case Bxn.Modbus_Functions.Fun1:
                                    Cmd67_01_cmd(fr, reply);
                                    break;
                            }
                        }
                        break;
                    case Bxn.Modbus_Functions.Fun_68:
                        Cmd68(fr, reply);
                        break;

                }
            }
            catch (Exception xe) { Console.WriteLine("modbus_slave_device: Process_cmd:" + xe.Message); }
            // Stored even when a handler threw or the function was not recognised, so any frame
            // arriving between a command and its reply breaks their pairing.
            _last_reply = reply.ObjectCopy();
            return reply;
        }


        /// <summary>
        /// Coil read command. Monitors only validate it, since coils are filled from the reply in
        /// Cmd01_reply.
        /// </summary>
        void Cmd01_cmd(ClsDataFrame fr, Slave_reply reply)
        {
            reply.SupplyData = fr;
            reply.LastFunction = Modbus_Functions.Fun_1_cmd;
            if (!Valid_stdMsg(fr))
                reply.Result = Slave_result_enum.Invalid;
            else
            {
                reply.Result = Slave_result_enum.Valid;
                int startingRegister = fr.Frame[2] * 256 + fr.Frame[3];
                int noOfRegister = fr.Frame[4] * 256 + fr.Frame[5];
                if (IsReply)
                {
                    reply.ReplyData.AddByte(ModbusNo);
                    reply.ReplyData.AddByte(Bxn.Modbus_Functions.Fun_1);
                    // The byte count is the coil count rounded up to whole bytes: 10 coils need 2.
                    if (noOfRegister % 8 == 0)
                        reply.ReplyData.AddByte((byte)(noOfRegister / 8));
                    else
                        reply.ReplyData.AddByte((byte)(noOfRegister / 8 + 1));
                    int v = 0;
                    int second_bit = 0;
                    // Each coil enters at bit 7 and moves down one place per coil, so after eight
                    // coils the first one sits in bit 0. With coils 1, 0, 1 the value goes 0x80,
                    // 0x40, 0xA0.
                    for (int i = 0; i < noOfRegister; i++)
                    {
                        if (Coil[i + startingRegister] == 0)
                            v >>= 1;
                        else
                            v = (v >> 1) | 0x80;
                        if (++second_bit == 8)
                        {
                            reply.ReplyData.AddByte((byte)v);
                            second_bit = 0;
                            v = 0;
                        }
                    }
                    // A partly filled last byte is shifted down by the missing places so that its
                    // first coil also lands in bit 0: 0xA0 >> 5 gives 0x05.
                    if (second_bit != 0)
                    {
                        v = v >> (8 - second_bit);
                        reply.ReplyData.AddByte((byte)v);
                    }
                    ClsCRC.Append_crc(reply.ReplyData);
                }
            }
        }

        void Cmd01_reply(ClsDataFrame fr, Slave_reply reply)
        {
            reply.SupplyData = fr;
            reply.LastFunction = Modbus_Functions.Fun_1_reply;
            if (!Valid_stdMsg(fr))
                reply.Result = Slave_result_enum.Invalid;
            else
            {
                reply.Result = Slave_result_enum.Valid;
                // A coil reply is applied only directly after a coil read command, whose start
                // address and count are taken from that command. The padding bits past the
                // requested count are skipped.
                if (_last_reply.LastFunction == Modbus_Functions.Fun_1_cmd)
                { // can always update coil data
                    try
                    {
                        int startingPoint = _last_reply.SupplyData.Frame[2] * 256 + _last_reply.SupplyData.Frame[3];
                        int noOfCoil = _last_reply.SupplyData.Frame[4] * 256 + _last_reply.SupplyData.Frame[5];
                        int frameLen;
                        int ii;
                        frameLen = fr.Frame[2];
                        for (ii = 0; ii < frameLen; ii++)
                        {
                            int temp = fr.Frame[ii + 3];
                            // With 10 coils, the second data byte supplies only coils 8 and 9
                            // before the count ends the loop.
                            for (int i = 0; i < 8 && ii * 8 + i < noOfCoil; i++)
                            {
                                if ((temp & 1) == 0)
                                    Coil[startingPoint + ii * 8 + i] = 0;
                                else
                                    Coil[startingPoint + ii * 8 + i] = 1;
                                temp >>= 1;
                            }
                        }
                    }
                    catch (Exception xe) { Console.WriteLine("Cmd01_reply: " + xe.Message); }
                }
            }
        }

        /// <summary>
        /// Holding register read. The response sends each register high byte first, so 0x1234 goes
        /// out as 0x12 then 0x34.
        /// </summary>
        void Cmd03_cmd(ClsDataFrame fr, Slave_reply reply)
        {
            reply.SupplyData = fr;
            reply.LastFunction = Modbus_Functions.Fun_3_cmd;
            if (!Valid_stdMsg(fr))
                reply.Result = Slave_result_enum.Invalid;
            else
            {
                reply.Result = Slave_result_enum.Valid;
                int startingRegister = fr.Frame[2] * 256 + fr.Frame[3];
                int noOfRegister = fr.Frame[4] * 256 + fr.Frame[5];
                if (IsReply)
                {
                    reply.ReplyData.AddByte(ModbusNo);
                    reply.ReplyData.AddByte(Bxn.Modbus_Functions.Fun_3);
                    reply.ReplyData.AddByte((byte)(noOfRegister * 2));
                    int t;
                    for (int i = 0; i < noOfRegister; i++)
                    {
                        t = HReg[i + startingRegister];
                        reply.ReplyData.AddByte((byte)(t / 256));
                        reply.ReplyData.AddByte((byte)(t % 256));
                    }
                    ClsCRC.Append_crc(reply.ReplyData);
                }
            }
        }

        void Cmd03_reply(ClsDataFrame fr, Slave_reply reply)
        {
            reply.SupplyData = fr;
            reply.LastFunction = Modbus_Functions.Fun_3_reply;
            if (!Valid_stdMsg(fr))
                reply.Result = Slave_result_enum.Invalid;
            else
            {
                reply.Result = Slave_result_enum.Valid;
                // The start comes from the preceding command and the count from the reply's byte
                // count halved. An index past HReg ends the loop through the empty catch, keeping
                // the registers already written.
                if (_last_reply.LastFunction == Modbus_Functions.Fun_3_cmd)
                {
                    try
                    {
                        int startingRegister = _last_reply.SupplyData.Frame[2] * 256 + _last_reply.SupplyData.Frame[3];
                        int noOfBytes = fr.Frame[2];
                        for (int i = 0; i < noOfBytes / 2; i++)
                            HReg[i + startingRegister] = fr.Frame[i * 2 + 3] * 256 + fr.Frame[i * 2 + 4];
                    }
                    catch { ; }
                }
            }
        }

        /// <summary>
        /// Same as Cmd03_cmd, but served from the input registers.
        /// </summary>
        void Cmd04_cmd(ClsDataFrame fr, Slave_reply reply)
        {
            reply.SupplyData = fr;
            reply.LastFunction = Modbus_Functions.Fun_4_cmd;
            if (!Valid_stdMsg(fr))
                reply.Result = Slave_result_enum.Invalid;
            else
            {
                reply.Result = Slave_result_enum.Valid;
                int startingRegister = fr.Frame[2] * 256 + fr.Frame[3];
                int noOfRegister = fr.Frame[4] * 256 + fr.Frame[5];
                if (IsReply)
                {
                    reply.ReplyData.AddByte(ModbusNo);
                    reply.ReplyData.AddByte(Bxn.Modbus_Functions.Fun_4);
                    reply.ReplyData.AddByte((byte)(noOfRegister * 2));
                    int t;
                    for (int i = 0; i < noOfRegister; i++)
                    {
                        t = IReg[i + startingRegister];
                        reply.ReplyData.AddByte((byte)(t / 256));
                        reply.ReplyData.AddByte((byte)(t % 256));
                    }
                    ClsCRC.Append_crc(reply.ReplyData);
                }
            }
        }

        /// <summary>
        /// Mirror of Cmd03_reply, writing into IReg.
        /// </summary>
        void Cmd04_reply(ClsDataFrame fr, Slave_reply reply)
        {
            reply.SupplyData = fr;
            reply.LastFunction = Modbus_Functions.Fun_4_reply;
            if (!Valid_stdMsg(fr))
                reply.Result = Slave_result_enum.Invalid;
            else
            {
                reply.Result = Slave_result_enum.Valid;
                if (_last_reply.LastFunction == Modbus_Functions.Fun_4_cmd)
                {
                    try
                    {
                        int startingRegister = _last_reply.SupplyData.Frame[2] * 256 + _last_reply.SupplyData.Frame[3];
                        int noOfBytes = fr.Frame[2];
                        for (int i = 0; i < noOfBytes / 2; i++)
                            IReg[i + startingRegister] = fr.Frame[i * 2 + 3] * 256 + fr.Frame[i * 2 + 4];
                    }
                    catch { ; }
                }
            }
        }


        /// <summary>
        /// Write single coil. The coil is set even in monitor roles, because the command carries
        /// the value and its reply is only validated.
        /// </summary>
        void Cmd05_cmd(ClsDataFrame fr, Slave_reply reply)
        {
            reply.SupplyData = fr;
            reply.LastFunction = Modbus_Functions.Fun_5_cmd;
            if (!Valid_stdMsg(fr))
                reply.Result = Slave_result_enum.Invalid;
            else
            {
                reply.Result = Slave_result_enum.Valid;
                int p = fr.Frame[2] * 256 + fr.Frame[3];
                int imm = fr.Frame[4] * 256 + fr.Frame[5];
                // Only 0xFF00 switches the coil on; 0x0000 and any other value switch it off.
                if (imm == 0xFF00)
                    Coil[p] = 1;
                else
                    Coil[p] = 0;
                // The reply echoes the first six bytes of the command and adds the CRC.
                if (IsReply)
                {
                    reply.ReplyData.Frame[0] = fr.Frame[0];
                    reply.ReplyData.Frame[1] = fr.Frame[1];
                    reply.ReplyData.Frame[2] = fr.Frame[2];
                    reply.ReplyData.Frame[3] = fr.Frame[3];
                    reply.ReplyData.Frame[4] = fr.Frame[4];
                    reply.ReplyData.Frame[5] = fr.Frame[5];
                    reply.ReplyData.Length = 6;
                    reply.ReplyData.Add_crc();
                }
            }
        }

        /// <summary>
        /// Writes take effect when the command is seen, so the echoed reply is only checked here;
        /// Cmd06_reply and Cmd16_reply work the same way.
        /// </summary>
        void Cmd05_reply(ClsDataFrame fr, Slave_reply reply)
        {
            reply.SupplyData = fr;
            reply.LastFunction = Modbus_Functions.Fun_5_reply;
            if (!Valid_stdMsg(fr))
                reply.Result = Slave_result_enum.Invalid;
            else
                reply.Result = Slave_result_enum.Valid;
        }

        /// <summary>
        /// Write single register, value high byte first. An out-of-range address is ignored by the
        /// empty catch, and the echo reply is still built.
        /// </summary>
        void Cmd06_cmd(ClsDataFrame fr, Slave_reply reply)
        {
            reply.SupplyData = fr;
            reply.LastFunction = Modbus_Functions.Fun_6_cmd;
            if (!Valid_stdMsg(fr))
                reply.Result = Slave_result_enum.Invalid;
            else
            {
                reply.Result = Slave_result_enum.Valid;
                try
                {
                    int p = fr.Frame[2] * 256 + fr.Frame[3];
                    HReg[p] = fr.Frame[4] * 256 + fr.Frame[5];
                }
                catch { ; }
                if (IsReply)
                {
                    reply.ReplyData.Frame[0] = ModbusNo;
                    reply.ReplyData.Frame[1] = Bxn.Modbus_Functions.Fun_6;
                    reply.ReplyData.Frame[2] = fr.Frame[2];
                    reply.ReplyData.Frame[3] = fr.Frame[3];
                    reply.ReplyData.Frame[4] = fr.Frame[4];
                    reply.ReplyData.Frame[5] = fr.Frame[5];
                    reply.ReplyData.Length = 6;
                    ClsCRC.Append_crc(reply.ReplyData);
                }
            }
        }

        void Cmd06_reply(ClsDataFrame fr, Slave_reply reply)
        {
            reply.SupplyData = fr;
            reply.LastFunction = Modbus_Functions.Fun_6_reply;
            if (!Valid_stdMsg(fr))
                reply.Result = Slave_result_enum.Invalid;
            else
                reply.Result = Slave_result_enum.Valid;
        }

        /// <summary>
        /// Write multiple registers: start at bytes 2 and 3, byte count at 6, values from byte 7.
        /// The number written is the byte count halved, so byte count 4 writes HReg[start] and
        /// HReg[start + 1] from bytes 7 to 10.
        /// </summary>
        void Cmd16_cmd(ClsDataFrame fr, Slave_reply reply)
        {
            reply.SupplyData = fr;
            reply.LastFunction = Modbus_Functions.Fun_16_cmd;
            if (!Valid_stdMsg(fr))
                reply.Result = Slave_result_enum.Invalid;
            else
            {
                reply.Result = Slave_result_enum.Valid;
                try
                {
                    int startingRegister = fr.Frame[2] * 256 + fr.Frame[3];
                    int noOfBytes = fr.Frame[6];
                    for (int i = 0; i < noOfBytes / 2; i++)
                        HReg[i + startingRegister] = fr.Frame[i * 2 + 7] * 256 + fr.Frame[i * 2 + 8];
                }
                catch { ; }
                // The reply keeps the start and count but omits the data, giving the 8-byte length
                // that ProcessCmd treats as a Fun_16 reply.
                if (IsReply)
                {
                    reply.ReplyData.Frame[0] = ModbusNo;
                    reply.ReplyData.Frame[1] = Bxn.Modbus_Functions.Fun_16;
                    reply.ReplyData.Frame[2] = fr.Frame[2];
                    reply.ReplyData.Frame[3] = fr.Frame[3];
                    reply.ReplyData.Frame[4] = fr.Frame[4];
                    reply.ReplyData.Frame[5] = fr.Frame[5];
                    reply.ReplyData.Length = 6;
                    ClsCRC.Append_crc(reply.ReplyData);
                }
            }
        }

        void Cmd16_reply(ClsDataFrame fr, Slave_reply reply)
        {
            reply.SupplyData = fr;
            reply.LastFunction = Modbus_Functions.Fun_16_reply;
            if (!Valid_stdMsg(fr))
                reply.Result = Slave_result_enum.Invalid;
            else
                reply.Result = Slave_result_enum.Valid;
        }

        /// <summary>
        /// Bxn write laid out as BxnMsg.Subfun10_cmd builds it: start at bytes 6 and 7, count at 8
        /// and 9, values from byte 11. The count here comes from the two count bytes, not from the
        /// byte count at 10. Validation already happened in ProcessCmd, and Result is Valid even if
        /// the write stopped at an out-of-range index.
        /// </summary>
        void Cmd67_10_cmd(ClsDataFrame fr, Slave_reply reply)
        {
            reply.LastFunction = Modbus_Functions.Fun_67_16_cmd;
            reply.SupplyData = fr;
            try
            {
                int startingRegister = fr.Frame[6] * 256 + fr.Frame[7];
                int noOfRegister = fr.Frame[8] * 256 + fr.Frame[9];

                for (int i = 0; i < noOfRegister; i++)
                    HReg[i + startingRegister] = fr.Frame[i * 2 + 11] * 256 + fr.Frame[i * 2 + 12];
            }
            catch { ; }

            // The Fun_68 acknowledgement goes back to the sender named in byte 2, names this
            // station as source, and echoes the transaction number and sub-function from bytes 4
            // and 5.
            if (IsReply == true)
            {
                reply.ReplyData.Frame[0] = fr.Frame[2];
                reply.ReplyData.Frame[1] = Bxn.Modbus_Functions.Fun_68;
                reply.ReplyData.Frame[2] = ModbusNo;
                reply.ReplyData.Frame[3] = 0;
                reply.ReplyData.Frame[4] = fr.Frame[4];
                reply.ReplyData.Frame[5] = fr.Frame[5];
                reply.ReplyData.Frame[6] = 0; // output pipe
                reply.ReplyData.Length = 7;
                ClsCRC.Append_crc(reply.ReplyData);
            }
            reply.Result = Slave_result_enum.Valid;
            reply.LastFunction = Modbus_Functions.Fun_67_16_cmd;
        }

        /// <summary>
        /// Bxn keep-alive, enable or disable (sub-function Fun1). The frame is validated again
        /// here. Only LastFunction records which code arrived; no handler here changes the role or
        /// the mode.
        /// </summary>
        void Cmd67_01_cmd(ClsDataFrame fr, Slave_reply reply)
        {
            reply.SupplyData = fr;
            if (!Valid_bxnMsg(fr))
                reply.Result = Slave_result_enum.Invalid;
            else
            {
                reply.Result = Slave_result_enum.Valid;
                if (IsReply == true && reply.SupplyData.Frame[0] != 0)  // broadcasting no acknowledge
                {
                    reply.ReplyData.Frame[0] = fr.Frame[2];
                    reply.ReplyData.Frame[1] = Bxn.Modbus_Functions.Fun_68;
                    reply.ReplyData.Frame[2] = ModbusNo;
                    reply.ReplyData.Frame[3] = 0;
                    reply.ReplyData.Frame[4] = fr.Frame[4];
                    reply.ReplyData.Frame[5] = fr.Frame[5];
                    reply.ReplyData.Frame[6] = 0;          // output pipe
                    reply.ReplyData.Length = 7;
                    ClsCRC.Append_crc(reply.ReplyData);
                }
                // The acknowledgement is built before this check, so an unknown code still leaves
                // reply bytes while Result is set to Invalid.
                switch (fr.Frame[6])
                {
                    case 1: reply.LastFunction = Modbus_Functions.Fun_67_KeepAlive_cmd; break;
                    case 2: reply.LastFunction = Modbus_Functions.Fun_67_EnableBxn_cmd; break;
                    case 3: reply.LastFunction = Modbus_Functions.Fun_67_DisableBxn_cmd; break;
                    default: reply.Result = Slave_result_enum.Invalid; break;
                }
            }
        }

        /// <summary>
        /// Acknowledgement from another station: it is only validated and recorded, with no
        /// register changes.
        /// </summary>
        void Cmd68(ClsDataFrame fr, Slave_reply reply)
        {
            reply.SupplyData = fr;
            reply.LastFunction = Modbus_Functions.Fun_68_ack;
            if (Valid_bxnMsg(fr))
                reply.Result = Slave_result_enum.Valid;
            else
                reply.Result = Slave_result_enum.Invalid;
        }

    }
}
