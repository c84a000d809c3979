/*
 * Keeps a master-side copy of one Modbus device's holding registers, input registers and coils,
 * and simulates or monitors a Modbus slave from the frames it sees. Modbus_device stores read
 * replies into its arrays through SaveRegisters. It reads plain or bit-field values through
 * address objects. It builds function 0x10 write frames and records each written value in a
 * write-data storage, so later reads can prefer it over the last polled value. Modbus_device_slave
 * checks incoming frames in ProcessCmd, answers read and write commands from its own arrays, and
 * returns a Slave_reply. A reply frame is paired with the command frame before it through a stored
 * copy of the previous Slave_reply, so ProcessCmd must see frames in bus order.
 */
using RALVAVIK.Lib.Tools;
using System;
using System.Linq;
using System.Text;

namespace RALVAVIK.Lib.Comm.Modbus
{
    /// <summary>
    /// Mirror of one remote device: each array is indexed directly by register address, so
    /// HReg[1000] holds holding register 1000, and each 16-bit register is kept in an int.
    /// </summary>
    public class Modbus_device
    {
        /// <summary>
        /// Set once from the constructor arguments; the arrays below are created with these
        /// lengths.
        /// </summary>
        public int HRegSize { get; set; }
        public int IRegSize { get; set; }
        public int CoilSize { get; set; }
        /// <summary>
        /// Station number placed in every write frame built by Write_fun10_msg.
        /// </summary>
        public byte ModbusNo { get; set; }
        public int[] HReg { get; set; }
        public int[] IReg { get; set; }
        public int[] Coil { get; set; }

        /// <summary>
        /// Becomes true the first time SaveRegisters stores a read reply; nothing in this class
        /// sets it back to false.
        /// </summary>
        public bool DataReady { get; set; } = false;

        public Modbus_device(byte deviceNo,int hRegSize, int iRegSize, int coilSize)
        {
            HRegSize = hRegSize;
            IRegSize = iRegSize;
            CoilSize = coilSize;
            HReg = new int[hRegSize];
            IReg = new int[iRegSize];
            Coil = new int[coilSize];

            ModbusNo = deviceNo;

            // Pending write values are kept here by register address; Write_fun10_msg adds to it,
            // ReadData_baseAddr consults it for writeDataFirst reads, and SaveRegisters calls
            // ClearExpired on it.
            _writeDataStorage = new Modbus_writeDataStorage(5);
        }


        #region Read/Write Register
        /// <summary>
        /// Copies a window of holding registers into a new frame; there is no bounds check, so a
        /// window past the array end throws IndexOutOfRangeException. Example: start 10, count 3
        /// gives HReg[10], HReg[11], HReg[12].
        /// </summary>
        public ClsDataFrame_integer Get_HRegs(int xStartingAddress, int xNoOfRegister)
        {
            ClsDataFrame_integer fm = new ClsDataFrame_integer(xNoOfRegister);
            for (int i = 0; i < xNoOfRegister; i++)
            {
                fm.Frame[i] = HReg[xStartingAddress + i];
            }
            // Length is set explicitly so the frame reports the number of registers actually
            // copied.
            fm.Length = xNoOfRegister;

            return fm;
        }

        /// <summary>
        /// Copies xValue.Length values, not the frame's capacity, starting at xStartingAddress;
        /// out-of-range addresses throw.
        /// </summary>
        public void Set_HRegs(int xStartingAddress, ClsDataFrame_integer xValue)
        {
            for (int i = 0; i < xValue.Length; i++)
            {
                HReg[xStartingAddress + i] = xValue.Frame[i];
            }
        }

        /// <summary>
        /// Same copy as Get_HRegs but from the input-register array.
        /// </summary>
        public ClsDataFrame_integer Get_IRegs(int xStartingAddress, int xNoOfRegister)
        {
            ClsDataFrame_integer fm = new ClsDataFrame_integer(xNoOfRegister);
            for (int i = 0; i < xNoOfRegister; i++)
            {
                fm.Frame[i] = IReg[xStartingAddress + i];
            }
            fm.Length = xNoOfRegister;

            return fm;
        }

        /// <summary>
        /// Overwrites the local input-register copy, which is only a mirror, since input registers
        /// are read-only on the device itself.
        /// </summary>
        public void Set_IRegs(int xStartingAddress, ClsDataFrame_integer xValue)
        {
            for (int i = 0; i < xValue.Length; i++)
            {
                IReg[xStartingAddress + i] = xValue.Frame[i];
            }
        }

        /// <returns>0:save OK or txFrame not Read register,-1:not valid Modbus reply</returns>
        public int SaveRegisters(Modbus_dataFrame txFrame, Modbus_dataFrame rxFrame)
        {
            // The reply must first pass Modbus_validReply against the request that produced it;
            // otherwise nothing is stored and -1 is returned.
            if (!(rxFrame.Modbus_validReply(txFrame)))
            {
                return -1;
            }

            // Only function 3 (read holding) and function 4 (read input) replies carry register
            // data; write replies return 0 without touching the arrays or DataReady.
            if ((txFrame.Frame[1] != 3) & (txFrame.Frame[1] != 4))
            {
                // not Read hReg/iReg command, no register data to save
                return 0;
            }

            // Start address and count come from the request, big-endian in bytes 2-3 and 4-5.
            // Example: request 01 03 03 E8 00 02 gives start 1000 and count 2.
            int startAddr = txFrame.Frame[2] * 0x100 + txFrame.Frame[3];
            int num = txFrame.Frame[4] * 0x100 + txFrame.Frame[5];


            //i.e. startAddr = 1000, 
            //nRegInFrame: 讀取的暫存器數量
            //                        startAddr = 1000
            //myHReg[1000] = reply.Frame[3] * 2^8 + reply.Frame[4]
            //myHReg[1001] = reply.Frame[5] * 2^8 + reply.Frame[6]

            for (int i = 0; i < num; i++)
            {
                if (txFrame.Frame[1] == 3)      //0x03:hReg
                {
                    // Reply data starts at byte 3, after station, function and byte count, with
                    // two bytes per register, high byte first. Example: reply bytes 3-4 = 0x12
                    // 0x34 set HReg[1000] = 0x1234.
                    HReg[startAddr + i] = rxFrame.Frame[3 + 2 * i] * 0x100 + rxFrame.Frame[4 + 2 * i];
                }
                else if (txFrame.Frame[1] == 4)
                {
                    IReg[startAddr + i] = rxFrame.Frame[3 + 2 * i] * 0x100 + rxFrame.Frame[4 + 2 * i];
                }
            }

            // Runs after every stored read reply, so pending write values are pruned only while
            // the device is being polled.
            _writeDataStorage.ClearExpired();

            DataReady = true;
            return 0;
        }



        #endregion

        #region 暫存區操作

        /// <summary>
        /// Created once in the constructor and exposed read-only, so callers share this one
        /// instance.
        /// </summary>
        private readonly Modbus_writeDataStorage _writeDataStorage;
        public Modbus_writeDataStorage WriteDataStorage { get => _writeDataStorage; }
        #endregion



        #region Clear

        /// <summary>
        /// Zeroes all three arrays in place but leaves DataReady and the pending write storage as
        /// they are.
        /// </summary>
        public void ClearRegisters()
        {
            Array.Clear(HReg, 0, HReg.Length);
            Array.Clear(IReg, 0, IReg.Length);
            Array.Clear(Coil, 0, Coil.Length);
        }

        #endregion

        #region Diagnosis

        /// <summary>
        /// Starts with a newline, then shows the start address in decimal and hex, followed by
        /// regCount four-digit hex values. Example: start 16, count 2 gives "Diag_hreg: h16:0x0010:
        /// 00AB, 1234"; a window past the array end throws.
        /// </summary>
        public string Diag_hReg(int startingAddr, int regCount = 10)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine();
            sb.Append($"Diag_hreg: h{startingAddr}:0x{startingAddr:X4}:");
            for (int i = 0; i < regCount; i++)
            {
                sb.Append($" {HReg[i + startingAddr]:X4}");

                if (i != regCount - 1) sb.Append(",");
            }

            return sb.ToString();
        }

        public string Diag_IReg(int xStartingAddress, int xNoOfRegister)
        {
            // Reuses Get_IRegs, so the same bounds rules apply, and formats through the frame's
            // HexSpaceString.
            return Get_IRegs(xStartingAddress, xNoOfRegister).HexSpaceString;
        }

        /// <summary>
        /// Same layout as Diag_hReg but with the address in brackets and each coil printed as two
        /// hex digits.
        /// </summary>
        public string Diag_coil(int startingAddr, int coilCount = 10)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine();
            sb.Append($"Diag_coil: [c{startingAddr}:0x{startingAddr:X4}]:");
            for (int i = 0; i < coilCount; i++)
            {
                sb.Append($" {Coil[i + startingAddr]:X2}");

                if (i != coilCount - 1) sb.Append(",");
            }

            return sb.ToString();
        }

        /// <summary>
        /// One tab-separated line per register: hex address, hex value with a 0x prefix, then the
        /// same hex value without it. X2 pads to at least two digits, and larger values print in
        /// full.
        /// </summary>
        public string Diag_xTable_HReg(int xStartingAddress, int xNoOfRegister)
        {
            StringBuilder oSb = new StringBuilder();

            for (int i = 0; i < xNoOfRegister; i++)
            {
                oSb.AppendLine("0x" + (xStartingAddress + i).ToString("X2") + "\t" +
                     "0x" + HReg[xStartingAddress + i].ToString("X2") + "\t" +
                     HReg[xStartingAddress + i].ToString("X2")
                );
            }

            return oSb.ToString();
        }

        #endregion

        #region read/write data
        /// <summary>
        /// none has the same underlying value as normalType, so passing either one selects the
        /// plain register read.
        /// </summary>
        public enum ReadActionType { normalType, writeDataFirst, none = normalType }

        /// <summary>
        /// Returns the whole register, with no bit-field extraction. A null address gives 0 instead
        /// of an exception, an invalid address throws with its Diag text, and any type other than
        /// hReg or iReg throws.
        /// </summary>
        public int ReadData_baseAddr(I_MAddr oA, ReadActionType xReadAction = ReadActionType.normalType)
        {
            if (oA == null) return 0;

            if (oA.Valid != true)
            {
                throw new Exception("'modbus adress' is not valid\n" + oA.Diag);
            }

            int o = 0;
            switch (oA.XRegType)
            {
                case RegType.hReg:
                    // Only holding registers look at the read action; input-register reads always
                    // come from IReg.
                    switch (xReadAction)
                    {
                        case ReadActionType.normalType:
                            o = HReg[oA.StartingRegister];
                            break;
                        case ReadActionType.writeDataFirst:
                            // A null result means no pending write is stored for this register, so
                            // the last polled value is used instead.
                            int? o1 = WriteDataStorage.ReadData(oA.StartingRegister);      //讀寫入資料 
                            if (o1 == null)
                                o = HReg[oA.StartingRegister];     //讀一般DEVICE資料
                            else
                                o = Convert.ToInt32(o1);

                            break;
                    }
                    break;
                case RegType.iReg:
                    o = IReg[oA.StartingRegister];
                    break;
                default:
                    throw new Exception("'modbus_address' is not valid" + oA.Diag);
            }

            return o;
        }
        /// <summary>
        /// 讀取一個數值
        /// </summary>
        /// <param name="oA"></param>
        /// <param name="xReadAction"></param>
        /// <returns>the register value, or the bit field value for a bit address</returns>
        public int ReadData(I_MAddr oA, ReadActionType xReadAction = ReadActionType.normalType)
        {
            if (oA == null) return 0;

            if (oA.Valid != true)
            {
                throw new Exception("'modbus adress' is not valid\n" + oA.Diag);
            }

            // The base read repeats the null and validity checks done above and applies the same
            // read action.
            int o = ReadData_baseAddr(oA, xReadAction);

            // Masks the field and shifts it down to bit 0. Example: register 0x00F0, SelectMask
            // 0x0030, BitPosition 4 gives (0x0030) >> 4 = 3.
            if (oA.IsBitAddr)
            {
                o = (o & oA.SelectMask) >> oA.BitPosition;
            }

            return o;
        }

        /// <summary>
        /// Changes only the local mirror and sends nothing. A current value of exactly 1 clears the
        /// mask bits; any other value, including 2 or 3 in a wider field, sets every mask bit. The
        /// method returns 0 or 1 to match. Registers of any other type are left unchanged, but the
        /// return value is still computed.
        /// </summary>
        public int ToggleBit(I_MAddr oA)
        {
            int t = ReadData(oA);

            switch (oA.XRegType)
            {
                case RegType.hReg:
                    if (t == 1)
                        HReg[oA.StartingRegister] = HReg[oA.StartingRegister] & oA.DeSelectMask;
                    else
                        HReg[oA.StartingRegister] = HReg[oA.StartingRegister] | oA.SelectMask;
                    break;
                case RegType.iReg:
                    if (t == 1)
                        IReg[oA.StartingRegister] = IReg[oA.StartingRegister] & oA.DeSelectMask;
                    else
                        IReg[oA.StartingRegister] = IReg[oA.StartingRegister] | oA.SelectMask;
                    break;
            }

            if (t == 1) return 0;
            else return 1;
        }

        /// <summary>
        /// Selects how the value to write is formed: bit actions work on SelectMask bits of the
        /// current register value, value_set places xValue into the field or the whole register,
        /// and value_set_on_baseaddr always writes the whole register.
        /// </summary>
        public enum WriteActionType { bitAddress_toggle, bitAddress_reset, bitAddress_set, lowByte_set, value_set, value_set_on_baseaddr }
        /// <summary>
        /// Builds a write frame without changing HReg. The current value comes from xAddr_read,
        /// which may be a different register from xAddr_write, for example a status register used
        /// to build a command register. Null addresses return null instead of throwing.
        /// </summary>
        public Modbus_dataFrame Write_fun10_msg(I_MAddr xAddr_read, I_MAddr xAddr_write, WriteActionType xWriteAction, ReadActionType xReadAction = ReadActionType.normalType, int xValue = 0)
        {
            if ((xAddr_read == null) || (xAddr_write == null)) return null;

            if (xAddr_read.Valid != true)
            {
                throw new Exception("'modbus read adress' is not valid");
            }

            if (xAddr_write.Valid != true)
            {
                throw new Exception("'modbus write adress' is not valid");
            }

            // Only holding registers are writable over Modbus, so an input-register target is
            // rejected before any frame is built.
            if (xAddr_write.XRegType != RegType.hReg)
            {
                throw new Exception("input reg cannot write");
            }

            // The masks taken from xAddr_read are applied to the write value, so both addresses
            // must describe the same bit field.
            if ((xAddr_write.NoOfBit != xAddr_read.NoOfBit) || (xAddr_write.BitPosition != xAddr_read.BitPosition))
            {
                throw new Exception("bit address are not match");
            }

            int hold = 0;
            int writeValue = 0;
            switch (xWriteAction)
            {
                case WriteActionType.bitAddress_set:
                    hold = ReadData_baseAddr(xAddr_read, xReadAction);
                    // Setting ORs in every bit of the field's mask, so a multi-bit field becomes
                    // all ones.
                    writeValue = hold | xAddr_read.SelectMask;
                    break;
                case WriteActionType.bitAddress_reset:
                    hold = ReadData_baseAddr(xAddr_read, xReadAction);
                    writeValue = hold & xAddr_read.DeSelectMask;
                    break;
                case WriteActionType.bitAddress_toggle:
                    hold = ReadData_baseAddr(xAddr_read, xReadAction);
                    // Inverts just the field bits. Example: hold 0x0005, SelectMask 0x0006, with a
                    // DeSelectMask that clears bits 1-2: msb = ~0x0004 & 0x0006 = 0x0002, and
                    // writeValue = 0x0001 | 0x0002 = 0x0003.
                    int msb = (~(hold & xAddr_read.SelectMask)) & xAddr_read.SelectMask;
                    writeValue = (hold & xAddr_read.DeSelectMask) | msb;
                    break;
                case WriteActionType.value_set:
                    if (!(xAddr_read.IsBitAddr))
                    {
                        writeValue = xValue;
                    }
                    else
                    {
                        hold = ReadData_baseAddr(xAddr_read, xReadAction);
                        // xValue is shifted into place without masking, so it must fit the field
                        // width. Example: hold 0x00FF, field at bits 4-5 (DeSelectMask clearing
                        // 0x0030), xValue 2 gives 0x00CF | 0x0020 = 0x00EF.
                        writeValue = (hold & xAddr_read.DeSelectMask) | (xValue << xAddr_read.BitPosition);
                    }
                    break;
                case WriteActionType.value_set_on_baseaddr:
                    // Ignores any bit field on the address and replaces the whole register with
                    // xValue.
                    writeValue = xValue;
                    break;
            }

            Modbus_dataFrame msg = new Modbus_dataFrame();
            // Every write, including a single-bit change, is sent as a full 16-bit register value
            // to the write address.
            msg.Modbus_fun10_cmd(ModbusNo, xAddr_write.StartingRegister, writeValue);

            // Recording the value lets a writeDataFirst read return it before a later poll brings
            // back the device's value.
            _writeDataStorage.AddData(xAddr_write.StartingRegister, writeValue);

            return msg;
        }

        /// <summary>
        /// Shortcut that reads and writes the same address and places xValue into its bit field or
        /// whole register.
        /// </summary>
        public Modbus_dataFrame Write_fun10_msg(I_MAddr xAddr, int xValue)
        {
            return Write_fun10_msg(xAddr, xAddr, WriteActionType.value_set, ReadActionType.normalType, xValue);
        }

        /// <summary>
        /// Shortcut that overwrites the whole base register even when the address names a bit
        /// field.
        /// </summary>
        public Modbus_dataFrame Write_fun10_msg_baseAddr2(I_MAddr xAddr, int xValue)
        {
            return Write_fun10_msg(xAddr, xAddr, WriteActionType.value_set_on_baseaddr, ReadActionType.normalType, xValue);
        }

        /// <summary>
        /// Applies the same write actions as Write_fun10_msg to the local arrays instead of
        /// building a frame. Failures are reported through reply.Msg rather than exceptions, and
        /// the current value is always read from the polled register without using the pending
        /// write storage.
        /// </summary>
        public ClsReply Update_to_registers(I_MAddr xAddr, WriteActionType xWriteAction, ReadActionType xReadAction = ReadActionType.normalType, int xValue = 0)
        {
            ClsReply reply = new ClsReply();
            if (xAddr == null)
            {
                reply.Msg = "Update_to_registers: Addr null";
                return reply;
            }

            // Unlike the other members, an invalid address gives a message instead of throwing.
            if (xAddr.Valid != true)
            {
                reply.Msg = $"Update_to_registers: {xAddr} is not valid";
                return reply;
            }
            

            int huse = 0;
            int writeValue = 0;
            switch (xWriteAction)
            {
                case WriteActionType.bitAddress_set:
                    huse = ReadData_baseAddr(xAddr);
                    writeValue = huse | xAddr.SelectMask;
                    break;
                case WriteActionType.bitAddress_reset:
                    huse = ReadData_baseAddr(xAddr);
                    writeValue = huse & xAddr.DeSelectMask;
                    break;
                case WriteActionType.bitAddress_toggle:
                    huse = ReadData_baseAddr(xAddr);
                    int msb = (~(huse & xAddr.SelectMask)) & xAddr.SelectMask;
                    writeValue = (huse & xAddr.DeSelectMask) | msb;
                    break;
                case WriteActionType.value_set:
                    if (!(xAddr.IsBitAddr))
                    {
                        writeValue = xValue;
                    }
                    else
                    {
                        writeValue = ReadData_baseAddr(xAddr);
                        writeValue = (writeValue & xAddr.DeSelectMask) | (xValue << xAddr.BitPosition);
                    }
                    break;
                case WriteActionType.value_set_on_baseaddr:
                    writeValue = xValue;
                    break;
            }

            // Holding-register writes print the new value to the console; input registers and
            // every other register type are written into IReg.
            switch (xAddr.XRegType)
            {
                case RegType.hReg:
                    HReg[xAddr.StartingRegister] = writeValue;
                    Console.WriteLine(Diag_hReg(xAddr.StartingRegister, 1));
                    break;
                case RegType.iReg:
                default:
                    IReg[xAddr.StartingRegister] = writeValue;
                    break;
            }

            // Status is set only here; the error paths above return with Msg filled and Status
            // left at ClsReply's default.
            reply.Status = 0;
            return reply;
        }

        #endregion

    }


    // a slave can be configured to reply to master or just simulate the BXN devices, no reply. 
    public class Slave_reply
    {
        /// <summary>
        /// SupplyData is the frame that was handled; ReplyData is the frame to send back and stays
        /// empty when no reply is due.
        /// </summary>
        public ClsDataFrame SupplyData { get; set; }
        public Modbus_Functions LastFunction { get; set; }
        public ClsDataFrame ReplyData { get; set; }

        /// <summary>
        /// Set by each handler; it stays Invalid for function codes that ProcessCmd does not
        /// handle.
        /// </summary>
        public Slave_result_enum Result { get; set; }

        public Slave_reply()
        {
            // Both frames are created with capacity 256, above the 255-byte limit that the read
            // handlers enforce on reply data.
            SupplyData = new ClsDataFrame(256);
            ReplyData = new ClsDataFrame(256);
            LastFunction = Modbus_Functions.No_msg;
            // These defaults are what ProcessCmd returns for an unhandled function code or a
            // rejected bxn frame.
            Result = Slave_result_enum.Invalid;
        }

        public string Diag
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine($"result: {Result}");
                sb.AppendLine($"last function: {LastFunction}");
                sb.AppendLine("supply data: " + SupplyData.HexSpaceString);
                sb.AppendLine("reply data: " + ReplyData.HexSpaceString);
                return sb.ToString();
            }
        }

        public Slave_reply ObjectCopy()
        {
            // MemberwiseClone alone would share the two frame objects, so each is replaced with
            // its ObjectCopy result.
            Slave_reply o = (Slave_reply)this.MemberwiseClone();
            o.SupplyData = SupplyData.ObjectCopy();
            o.ReplyData = ReplyData.ObjectCopy();

            return o;
        }
    }
    /// <summary>
    /// Modbus slave with its registers.
    /// can operates as a slave simulation or a slave device
    /// </summary>
    public class Modbus_device_slave
    {
        /// <summary>
        /// The device serial no.
        /// </summary>
        public byte StationNo { get; set; }
        /// <summary>
        /// One size is used for all four arrays, so input and holding registers cover the same
        /// address range.
        /// </summary>
        public int RegSize { get; set; }
        /// <summary>
        /// the current registers
        /// </summary>
        public int[] HReg { get; set; }
        /// <summary>
        /// Snapshot arrays written only by SaveLastState; nothing here compares them with the
        /// current arrays.
        /// </summary>
        public int[] HReg_last { get; set; }
        public int[] IReg { get; set; }
        public int[] IReg_last { get; set; }

        // As a slave simulation, we can configure whether to reply.
        public bool Reply_msg { get; set; }
        /// <summary>
        /// When false, Valid_bxnMsg rejects bxn frames except enable/disable frames; nothing in
        /// this class turns it on or off.
        /// </summary>
        public bool IsBxnMode { get; set; }
        /// <summary>
        /// The role decides whether bxn frames are accepted at all, and whether addressing is
        /// checked on byte 2 (source) or byte 0 (destination).
        /// </summary>
        public DeviceRole_enum SlaveType { get; set; }

        /// <summary>
        /// Same output as Modbus_device.Diag_hReg except that the start address is printed only in
        /// hex.
        /// </summary>
        public string Diag_hReg(int startingAddr, int regCount = 10)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine();
            sb.Append($"Diag_hreg: h{startingAddr:X4}:");
            for (int i = 0; i < regCount; i++)
            {
                sb.Append($" {HReg[i + startingAddr]:X4}");

                if (i != regCount - 1) sb.Append(",");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Result of the previous ProcessCmd call. Reply handlers use it to find the command a
        /// reply belongs to; it starts as a default Slave_reply with No_msg.
        /// </summary>
        private Slave_reply _last_reply = new Slave_reply();

        /// <summary>
        /// Construct and initialize the device.
        /// </summary>
        /// <param name="stationNo">device serial number, only this number will be processed and get reply</param>
        /// <param name="xNumOfRegister">the number of registers for this mpdbus slave</param>
        public Modbus_device_slave(byte stationNo, int xNumOfRegister)
        {
            StationNo = stationNo;
            RegSize = xNumOfRegister;
            HReg = new int[RegSize];
            HReg_last = new int[RegSize];

            IReg = new int[RegSize];
            IReg_last = new int[RegSize];

            Reply_msg = true;

            IsBxnMode = false;
            SlaveType = DeviceRole_enum.Bxn_dest_simulation;
        }

        /// <returns>null if error occurs</returns>
        public int? ReadRegister(string x_mAddr)
        {
            // The address text is parsed by B3_Maddr. An unparsable address or a type other than
            // hReg/iReg returns null, but an address past the array end still throws.
            B3_Maddr maddr = new B3_Maddr(x_mAddr);
            if (!maddr.Valid) return null;
            int o;
            switch (maddr.XRegType)
            {
                case RegType.hReg:
                    o = HReg[maddr.StartingRegister];
                    break;
                case RegType.iReg:
                    o = IReg[maddr.StartingRegister];
                    break;
                default:
                    return null;
            }

            // Bit addresses return the single bit at BitPosition; the field width is not used
            // here.
            if (maddr.IsBitAddr)
                o = BitOperation.BitValue(o, maddr.BitPosition);

            return o;
        }

        /// <summary>
        /// Returns false instead of throwing for a bad address, a multi-bit field, or an
        /// unsupported register type; an address past the array end still throws.
        /// </summary>
        public bool WriteRegister(string x_mAddr, int xValue)
        {
            B3_Maddr maddr = new B3_Maddr(x_mAddr);
            if (!maddr.Valid) return false;

            if (maddr.IsBitAddr)
            {
                // Only single-bit fields can be written by bit address, because SetBitValue takes
                // one bit position.
                if (maddr.NoOfBit > 1) return false;

                int orgValue;
                int newValue;

                switch (maddr.XRegType)
                {
                    case RegType.hReg:
                        orgValue = HReg[maddr.StartingRegister];
                        newValue = BitOperation.SetBitValue(orgValue, maddr.BitPosition, xValue);
                        HReg[maddr.StartingRegister] = newValue;
                        break;
                    case RegType.iReg:
                        orgValue = IReg[maddr.StartingRegister];
                        newValue = BitOperation.SetBitValue(orgValue, maddr.BitPosition, xValue);
                        IReg[maddr.StartingRegister] = newValue;
                        break;
                    default:
                        return false;
                }
            }
            else
            {
                switch (maddr.XRegType)
                {
                    case RegType.hReg:
                        HReg[maddr.StartingRegister] = xValue;
                        break;
                    case RegType.iReg:
                        IReg[maddr.StartingRegister] = xValue;
                        break;
                    default:
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// No bounds check here: the frame's default capacity and the HReg length both limit
        /// regCnt, and exceeding either throws.
        /// </summary>
        public ClsDataFrame_integer Read_hRegs(int startingReg, int regCnt)
        {
            ClsDataFrame_integer o = new ClsDataFrame_integer();

            for (int i = 0; i < regCnt; i++)
            {
                o.Frame[i] = HReg[startingReg + i];
            }

            o.Length = regCnt;

            return o;
        }

        /// <summary>
        /// Checks that [startingAddr, startingAddr + num) lies inside the array. Example: length
        /// 100, start 98 passes with num 2 (100 &lt;= 100) but fails with num 3; num 0 passes with
        /// any in-range start.
        /// </summary>
        private static bool InRange(int[] regs, int startingAddr, int num)
        {
            return regs != null && startingAddr >= 0 && num >= 0 && startingAddr + num <= regs.Length;
        }

        /// <summary>
        /// Copies every current value into the _last arrays; both pairs have RegSize entries, so
        /// one loop covers them.
        /// </summary>
        public void SaveLastState()
        {
            for (int i = 0; i < RegSize; i++)
            {
                HReg_last[i] = HReg[i];
                IReg_last[i] = IReg[i];
            }
        }

        /// <summary>
        /// check if this is a valid standard modbus message.
        /// </summary>
        /// <param name="fr">modbus frame</param>
        /// <returns></returns>
        public bool Valid_stdMsg(ClsDataFrame fr)
        {
            // crc not ok
            if (!ClsCRC.Ck_crc(fr)) return false;

            // drop off bxn message.
            if (Bxn.BxnMsg.IsBxnMsg(fr)) return false;

            // 1st byte self number?
            return fr.Frame[0] == StationNo;
        }
        /// <summary>
        /// check if this is a valid bxn modbus message for this slave
        /// </summary>
        /// <param name="fr"></param>
        /// <returns></returns>
        public bool Valid_bxnMsg(ClsDataFrame fr)
        {
            // Checks run in this order: CRC, role (standard roles never take bxn frames), bxn
            // format, then the enable/disable frames that pass even with bxn mode off, then the
            // mode flag, then addressing.
            if (!ClsCRC.Ck_crc(fr)) return false;

            // drop off std message.
            if ((SlaveType == DeviceRole_enum.Std_monitor) || (SlaveType == DeviceRole_enum.Std_simulation)) return false;

            if (!Bxn.BxnMsg.IsBxnMsg(fr)) return false;

            // this call regardless if ibxn mode is on
            if (Bxn.BxnMsg.Is_enable_disable_BxnMsg(fr)) return true;

            // in ibxn mode ?
            if (!IsBxnMode) return false;

            //printer cmd
            if (SlaveType == DeviceRole_enum.Bxn_src_monitor) return fr.Frame[2] == StationNo;

            //formatter command
            // 送到formatter的信息  --- 指定的formatter或者broadcast device 可以收到
            if (fr.Frame[0] == 0) return true;
            // Outside the source-monitor role, a frame is accepted when byte 0 is 0 (broadcast) or
            // matches this station. Example: StationNo 5 accepts byte 0 of 0 or 5.
            return fr.Frame[0] == StationNo;
        }

        /// <summary>
        /// process a modbus command
        /// </summary>
        /// <param name="fr">modbus frame</param>
        /// <returns>the slave reply. the reply may be empty if no need to reply that is set by reply_msg</returns>
        public Slave_reply ProcessCmd(ClsDataFrame fr)
        {
            // A new reply is made for every frame and dispatch uses the function byte. For
            // functions 3 and 4, an 8-byte frame is taken as the request (station, function,
            // start, count, CRC); a reply is 5 + 2n bytes, which is never 8.
            Slave_reply reply = new Slave_reply();

            try
            {
                switch (fr.Frame[1])
                {
                    case 0x03:                // read hreg
                        if (fr.Length == 8)
                            Cmd03_cmd(fr, reply);
                        else
                            Cmd03_reply(fr, reply);

                        break;
                    case 0x04:
                        if (fr.Length == 8)
                            Cmd04_cmd(fr, reply);
                        else
                            Cmd04_reply(fr, reply);
                        break;
                    case 0x06:
                        // The reply echoes the command, so a frame right after a write command is
                        // its reply.
                        if (_last_reply.LastFunction == Modbus_Functions.Fun_6_cmd)
                            Cmd06_reply(fr, reply);
                        else
                            Cmd06_cmd(fr, reply);
                        break;
                    case 0x10:
                        // For function 0x10 the roles swap: the 8-byte frame is the reply echoing
                        // start and count, and the longer frame is the request that carries data.
                        if (fr.Length == 8)
                            Cmd16_reply(fr, reply);
                        else
                            Cmd16_cmd(fr, reply);
                        break;
                    case 0x43:
                        // Bxn frames are checked once here; a rejected one leaves the reply at its
                        // defaults (Invalid, No_msg).
                        if (Valid_bxnMsg(fr))
                        {
                            switch (fr.Frame[5])
                            {
                                case 0x10:                  // formatter write registers
                                    Cmd67_10_cmd(fr, reply);
                                    break;
                                case 0x01:                  // bxn test msg for ModbusTool
                                    Cmd67_01_cmd(fr, reply);
                                    break;
                            }
                        }
                        break;
                    //disable/enable ibxn or bxn test msg for ModbusTool
                    case 0x44:
                        // Frame 0x44 is also the function code that the bxn handlers below put in
                        // their own replies.
                        Cmd68(fr, reply);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged; the reply keeps whatever fields the handler set before
                // the exception.
                Console.WriteLine("modbus_slave_device: Process_cmd:" + ex.Message);
            }

            // Every frame replaces the stored state, even an invalid or unhandled one, so a
            // command is paired only with the frame that comes directly after it.
            _last_reply = reply.ObjectCopy();
            return reply;
        }

        //Read Register command
        private void Cmd03_cmd(ClsDataFrame fr, Slave_reply reply)
        {
            // The reply keeps fr itself; ProcessCmd's ObjectCopy gives _last_reply its own frame.
            reply.SupplyData = fr;
            reply.LastFunction = Modbus_Functions.Fun_3_cmd;

            if (!Valid_stdMsg(fr))
            {
                reply.Result = Slave_result_enum.Invalid;
                return;
            }

            // Start address and register count are big-endian in bytes 2-3 and 4-5.
            int startingAddr = fr.Frame[2] * 0x100 + fr.Frame[3];

            int num = fr.Frame[4] * 0x100 + fr.Frame[5];

            // The byte-count field is one byte, so at most 127 registers fit. Example: 127 gives
            // 254 bytes and is accepted; 128 gives 256 and is rejected.
            if (!InRange(HReg, startingAddr, num) || num * 2 > byte.MaxValue)
            {
                reply.Result = Slave_result_enum.Invalid;
                return;
            }

            reply.Result = Slave_result_enum.Valid;

            // With Reply_msg false the request is still Valid but ReplyData stays empty, which
            // simulates a silent device.
            if (Reply_msg)
            {
                reply.ReplyData.AddByte(StationNo);
                reply.ReplyData.AddByte(0x03);
                reply.ReplyData.AddByte((byte)(num * 2));

                for (int i = 0; i < num; i++)
                {
                    int tValue = HReg[i + startingAddr];

                    // High byte first; values above 0xFFFF lose their upper bits in the byte
                    // casts. Example: 0x1234 gives 0x12 then 0x34.
                    reply.ReplyData.AddByte((byte)(tValue / 0x100));
                    reply.ReplyData.AddByte((byte)(tValue % 0x100));
                }

                ClsCRC.Append_crc(reply.ReplyData);
            }
        }

        /// <summary>
        /// Monitor path: a device's read reply is copied into HReg, using the start address from
        /// the command seen just before it. Example: previous start 0x0010 and byte count 4 fill
        /// HReg[16] and HReg[17].
        /// </summary>
        private void Cmd03_reply(ClsDataFrame fr, Slave_reply reply)
        {
            reply.SupplyData = fr;
            reply.LastFunction = Modbus_Functions.Fun_3_reply;

            if (!Valid_stdMsg(fr))
            {
                reply.Result = Slave_result_enum.Invalid;
                return;
            }

            reply.Result = Slave_result_enum.Valid;
            // Without a read command just before, the reply is still marked Valid, but its data is
            // not stored because the start address is unknown.
            if (_last_reply.LastFunction == Modbus_Functions.Fun_3_cmd)
            {
                // Exceptions from a frame shorter than its byte count claims are dropped, which
                // can leave some registers already written.
                try
                {
                    int startingAddr = _last_reply.SupplyData.Frame[2] * 0x100 + _last_reply.SupplyData.Frame[3];
                    int no_bytes = fr.Frame[2];
                    int num = no_bytes / 2;
                    if (InRange(HReg, startingAddr, num))
                    {
                        for (int i = 0; i < num; i++)
                        {
                            HReg[i + startingAddr] = fr.Frame[i * 2 + 3] * 0x100 + fr.Frame[i * 2 + 4];
                        }
                    }
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Same handling as Cmd03_cmd, but it serves input registers with function byte 0x04.
        /// </summary>
        private void Cmd04_cmd(ClsDataFrame fr, Slave_reply reply)
        {
            reply.SupplyData = fr;
            reply.LastFunction = Modbus_Functions.Fun_4_cmd;

            if (!Valid_stdMsg(fr))
            {
                reply.Result = Slave_result_enum.Invalid;
                return;
            }

            int startingAddr = fr.Frame[2] * 0x100 + fr.Frame[3];

            int num = fr.Frame[4] * 0x100 + fr.Frame[5];

            if (!InRange(IReg, startingAddr, num) || num * 2 > byte.MaxValue)
            {
                reply.Result = Slave_result_enum.Invalid;
                return;
            }

            reply.Result = Slave_result_enum.Valid;


            if (Reply_msg)
            {
                reply.ReplyData.AddByte(StationNo);
                reply.ReplyData.AddByte(0x04);
                reply.ReplyData.AddByte((byte)(num * 2));

                // Same range as i < num; each value goes out as high byte then low byte.
                for (int i = 0; i <= num - 1; i++)
                {
                    int tValue = IReg[i + startingAddr];

                    reply.ReplyData.AddByte((byte)(tValue / 0x100));
                    reply.ReplyData.AddByte((byte)(tValue % 0x100));
                }

                ClsCRC.Append_crc(reply.ReplyData);
            }
        }

        /// <summary>
        /// Same pairing as Cmd03_reply, but it stores into IReg after a function 4 command.
        /// </summary>
        private void Cmd04_reply(ClsDataFrame fr, Slave_reply reply)
        {
            reply.SupplyData = fr;
            reply.LastFunction = Modbus_Functions.Fun_4_reply;

            if (!Valid_stdMsg(fr))
            {
                reply.Result = Slave_result_enum.Invalid;
                return;
            }

            reply.Result = Slave_result_enum.Valid;
            if (_last_reply.LastFunction == Modbus_Functions.Fun_4_cmd)
            {
                try
                {
                    int startingAddr = _last_reply.SupplyData.Frame[2] * 0x100 + _last_reply.SupplyData.Frame[3];
                    int no_bytes = fr.Frame[2];
                    int num = no_bytes / 2;
                    if (InRange(IReg, startingAddr, num))
                    {
                        for (int i = 0; i < num; i++)
                        {
                            IReg[i + startingAddr] = fr.Frame[i * 2 + 3] * 0x100 + fr.Frame[i * 2 + 4];
                        }
                    }
                }
                catch
                {

                }
            }
        }


        // Single register write and write to register
        private void Cmd06_cmd(ClsDataFrame fr, Slave_reply reply)
        {
            // Valid is set before the range check, so an out-of-range address skips the write but
            // still produces an echo.
            reply.SupplyData = fr;
            reply.LastFunction = Modbus_Functions.Fun_6_cmd;

            if (!Valid_stdMsg(fr))
            {
                reply.Result = Slave_result_enum.Invalid;
                return;
            }

            reply.Result = Slave_result_enum.Valid;
            try
            {
                int regAddr = fr.Frame[2] * 0x100 + fr.Frame[3];
                // Register address is in bytes 2-3 and the new value in bytes 4-5. Example: 01 06
                // 00 0A 12 34 sets HReg[10] = 0x1234.
                if (InRange(HReg, regAddr, 1))
                    HReg[regAddr] = fr.Frame[4] * 0x100 + fr.Frame[5];
            }
            catch
            {

            }

            if (Reply_msg)
            {
                // The echo is written by index, and Length is set to 6 before the CRC, so the
                // reply is the first six request bytes with this station's number.
                reply.ReplyData.Frame[0] = StationNo;
                reply.ReplyData.Frame[1] = 0x06;
                reply.ReplyData.Frame[2] = fr.Frame[2];
                reply.ReplyData.Frame[3] = fr.Frame[3];
                reply.ReplyData.Frame[4] = fr.Frame[4];
                reply.ReplyData.Frame[5] = fr.Frame[5];
                reply.ReplyData.Length = 6;

                ClsCRC.Append_crc(reply.ReplyData);
            }
        }

        /// <summary>
        /// Only validates; the value was already stored when the matching command frame was
        /// handled.
        /// </summary>
        private void Cmd06_reply(ClsDataFrame fr, Slave_reply reply)
        {
            reply.SupplyData = fr;
            reply.LastFunction = Modbus_Functions.Fun_6_reply;

            if (!Valid_stdMsg(fr))
            {
                reply.Result = Slave_result_enum.Invalid;
                return;
            }

            reply.Result = Slave_result_enum.Valid;
        }

        // Multiple register writes
        private void Cmd16_cmd(ClsDataFrame fr, Slave_reply reply)
        {
            // Function 0x10 request: start in bytes 2-3, byte count in byte 6, data from byte 7.
            // Example: 01 10 00 20 00 02 04 AA BB CC DD sets HReg[32] = 0xAABB and HReg[33] =
            // 0xCCDD.
            reply.SupplyData = fr;
            reply.LastFunction = Modbus_Functions.Fun_16_cmd;

            if (!Valid_stdMsg(fr))
            {
                reply.Result = Slave_result_enum.Invalid;
                return;
            }

            reply.Result = Slave_result_enum.Valid;

            try
            {
                int regAddr = fr.Frame[2] * 0x100 + fr.Frame[3];
                int len = fr.Frame[6];
                // The number of registers stored comes from the byte count, not from the count in
                // bytes 4-5.
                int num = len / 2;
                if (InRange(HReg, regAddr, num))
                {
                    for (int i = 0; i < num; i++)
                    {
                        HReg[i + regAddr] = fr.Frame[i * 2 + 7] * 0x100 + fr.Frame[i * 2 + 8];
                    }
                }
            }
            catch
            {

            }

            if (Reply_msg)
            {
                // The reply echoes the start address and register count, then Length is fixed at 6
                // before the CRC.
                reply.ReplyData.Frame[0] = StationNo;
                reply.ReplyData.Frame[1] = 0x10;
                reply.ReplyData.Frame[2] = fr.Frame[2];
                reply.ReplyData.Frame[3] = fr.Frame[3];
                reply.ReplyData.Frame[4] = fr.Frame[4];
                reply.ReplyData.Frame[5] = fr.Frame[5];
                reply.ReplyData.Length = 6;

                ClsCRC.Append_crc(reply.ReplyData);
            }
        }

        /// <summary>
        /// Only validates the reply; the data was stored when the request was seen.
        /// </summary>
        private void Cmd16_reply(ClsDataFrame fr, Slave_reply reply)
        {
            reply.SupplyData = fr;
            reply.LastFunction = Modbus_Functions.Fun_16_reply;

            if (!Valid_stdMsg(fr))
            {
                reply.Result = Slave_result_enum.Invalid;
                return;
            }

            reply.Result = Slave_result_enum.Valid;
        }

        // formatter write register for intelligent BXN
        private void Cmd67_10_cmd(ClsDataFrame fr, Slave_reply reply)
        {
            //字节0=广播格式机，1=printer,其它=保留
            //字节1= 目标printer(或目标IEP)寻址地址。
            //字节2= 源 printer  (或源 IEP) 寻址地址。
            //字节3=0（保留） Write Multiple Registers
            //字节 4-5 Modbus 写多个寄存器信息格式的设置值

            reply.LastFunction = Modbus_Functions.Fun_67_16_cmd;
            // No frame check here because ProcessCmd already ran Valid_bxnMsg before calling this
            // handler.
            reply.SupplyData = fr;

            try
            {
                // The bxn write has a six-byte prefix: address in bytes 6-7, count in 8-9, data
                // from byte 11. Example: count 1 with bytes 11-12 = 0x00 0x05 sets HReg[regAddr] =
                // 5.
                int regAddr = fr.Frame[6] * 0x100 + fr.Frame[7];
                int num = fr.Frame[8] * 0x100 + fr.Frame[9];
                if (InRange(HReg, regAddr, num))
                {
                    for (int i = 0; i < num; i++)
                    {
                        HReg[i + regAddr] = fr.Frame[i * 2 + 11] * 0x100 + fr.Frame[i * 2 + 12];
                    }
                }
            }
            catch
            {

            }

            if (Reply_msg)
            {
                // The reply goes back to the source in byte 2 with function 0x44, names this
                // station as sender, and echoes bytes 4-5.
                reply.ReplyData.Frame[0] = fr.Frame[2];
                reply.ReplyData.Frame[1] = 0x44;
                reply.ReplyData.Frame[2] = StationNo;
                reply.ReplyData.Frame[3] = 0;
                reply.ReplyData.Frame[4] = fr.Frame[4];
                reply.ReplyData.Frame[5] = fr.Frame[5];
                reply.ReplyData.Frame[6] = 0;
                reply.ReplyData.Length = 7;

                ClsCRC.Append_crc(reply.ReplyData);
            }
            // Reached even after a swallowed exception, so any frame that passed the bxn check is
            // reported Valid.
            reply.Result = Slave_result_enum.Valid;
            reply.LastFunction = Modbus_Functions.Fun_67_16_cmd;
        }

        //application for testing
        private void Cmd67_01_cmd(ClsDataFrame fr, Slave_reply reply)
        {
            //字节0=广播格式机，1=printer,其他保留。
            //字节1= 目标 printer  (或目标IEP) 寻址地址。
            //字节2= 源 printer  (或源 IEP) 寻址地址。
            //字节6 Modbus Tool 读取状态栏
            //     0x01 - KeepAlive
            //     0x02 - EnableBXN
            //     0x03 - Disable BXN

            reply.SupplyData = fr;

            // Repeats the bxn check already done in ProcessCmd; both calls read the same frame and
            // mode.
            if (!Valid_bxnMsg(fr))
            {
                reply.Result = Slave_result_enum.Invalid;
                return;
            }

            reply.Result = Slave_result_enum.Valid;

            // Broadcast frames (byte 0 = 0) are accepted but never answered, so several devices do
            // not reply at once.
            if (Reply_msg && reply.SupplyData.Frame[0] != 0)
            {
                reply.ReplyData.Frame[0] = fr.Frame[2];
                reply.ReplyData.Frame[1] = 0x44;
                reply.ReplyData.Frame[2] = StationNo;
                reply.ReplyData.Frame[3] = 0;
                reply.ReplyData.Frame[4] = fr.Frame[4];
                reply.ReplyData.Frame[5] = fr.Frame[5];
                reply.ReplyData.Frame[6] = 0;
                reply.ReplyData.Length = 7;

                ClsCRC.Append_crc(reply.ReplyData);
            }

            // Byte 6 picks the status action. An unknown value marks the result Invalid and leaves
            // LastFunction at No_msg, even though a reply may already have been built above.
            switch (fr.Frame[6])
            {
                case 0x01:                  // keep alive
                    reply.LastFunction = Modbus_Functions.Fun_67_KeepAlive_cmd;
                    break;
                case 0x02:
                    reply.LastFunction = Modbus_Functions.Fun_67_EnableBxn_cmd;
                    break;
                case 0x03:
                    reply.LastFunction = Modbus_Functions.Fun_67_DisableBxn_cmd;
                    break;
                default:
                    reply.Result = Slave_result_enum.Invalid;
                    break;
            }
        }

        //disable/enable ibxn
        private void Cmd68(ClsDataFrame fr, Slave_reply reply)
        {
            // Only records and validates the frame; no reply is built, so ReplyData stays empty.
            reply.SupplyData = fr;
            reply.LastFunction = Modbus_Functions.Fun_68_ack;

            if (Valid_bxnMsg(fr))
                reply.Result = Slave_result_enum.Valid;
            else
                reply.Result = Slave_result_enum.Invalid;
        }


    }
}
