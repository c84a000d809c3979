/*
 * Builds Bxn request frames in two layouts and holds small records used around sending them.
 * BxnMsg writes one-byte station numbers into the DataFrame it inherits from Modbus_dataFrame,
 * while BxnMsgV5 is itself a frame, created with base(256), whose header carries three-byte SID
 * identifiers. In both, each builder overwrites the frame from byte 0, sets Length, appends the
 * CRC with Add_crc, and returns the expected reply length it also stores in Expected_reply_length.
 * Each builder draws one value from its instance's TranNo counter, so frames built by one instance
 * carry consecutive transaction numbers. BxnSendMsg wraps a copy of a frame with a send count and
 * next access time, and StationCounter tallies outcomes per station.
 */
using RALVAVIK.Lib.Tools;
using System;
using RALVAVIK.Lib.Devices.B12;

namespace RALVAVIK.Lib.Comm.Modbus.Bxn
{
    public class BxnMsg : Modbus_dataFrame
    {
        int _tranNo = 0;
        /// <summary>
        /// Returns the current counter and then advances it, wrapping from 255 to 0: a read at 255
        /// returns 255 and leaves 0 for the next read. Every read consumes a number, so reading it
        /// outside a builder skips one in the sequence.
        /// </summary>
        public byte TranNo { get { byte val = (byte)_tranNo++; if (_tranNo > 255) _tranNo = 0; return val; } }

        public BxnMsg() : base()
        { }

        /// <summary>
        /// Looks only at byte 1, the function code, so it accepts a request or an acknowledgement
        /// of either Bxn function without checking CRC or length; the frame must hold at least two
        /// bytes.
        /// </summary>
        public static bool IsBxnMsg(ClsDataFrame fr)
        {
            return (fr.Frame[1] == Modbus_Functions.Fun_67 | fr.Frame[1] == Modbus_Functions.Fun_68);
        }

        /// <summary>
        /// True only for Fun_67 with sub-function Fun1 and code 2 or 3, the codes written by
        /// Subfun_01_enableBxnMsg and Subfun_01_disableBxnMsg; keep-alive code 1 is excluded.
        /// </summary>
        public static bool Is_enable_disable_BxnMsg(ClsDataFrame fr)
        {
            return (fr.Frame[1] == Modbus_Functions.Fun_67 && fr.Frame[5] == Modbus_Functions.Fun1 && (fr.Frame[6] == 2 || fr.Frame[6] == 3));
        }

        /// <summary>
        /// Frame layout shared by every builder in this class: byte 0 target station, 1 Fun_67, 2
        /// source station, 3 destination station, 4 transaction number, 5 sub-function, then its
        /// data. The keep-alive is these seven bytes plus CRC and returns an expected reply length
        /// of 0.
        /// </summary>
        public int Subfun_01_keepAliveMsg(byte target_station, byte src_station, byte dest_station)
        {
            DataFrame.Frame[0] = target_station;
            DataFrame.Frame[1] = Modbus_Functions.Fun_67;
            DataFrame.Frame[2] = src_station;
            DataFrame.Frame[3] = dest_station;
            DataFrame.Frame[4] = TranNo;
            DataFrame.Frame[5] = Modbus_Functions.Fun1;
            DataFrame.Frame[6] = 1;
            DataFrame.Length = 7;
            Add_crc();
            Expected_reply_length = 0;
            return Expected_reply_length;
        }

        /// <summary>
        /// Same seven-byte frame as the keep-alive, with code 2 in byte 6.
        /// </summary>
        public int Subfun_01_enableBxnMsg(byte target_station, byte src_station, byte dest_station)
        {
            DataFrame.Frame[0] = target_station;
            DataFrame.Frame[1] = Modbus_Functions.Fun_67;
            DataFrame.Frame[2] = src_station;
            DataFrame.Frame[3] = dest_station;
            DataFrame.Frame[4] = TranNo;
            DataFrame.Frame[5] = Modbus_Functions.Fun1;
            DataFrame.Frame[6] = 2;
            DataFrame.Length = 7;
            Add_crc();
            Expected_reply_length = 0;
            return Expected_reply_length;
        }

        /// <summary>
        /// Same seven-byte frame as the keep-alive, with code 3 in byte 6.
        /// </summary>
        public int Subfun_01_disableBxnMsg(byte target_station, byte src_station, byte dest_station)
        {
            DataFrame.Frame[0] = target_station;
            DataFrame.Frame[1] = Modbus_Functions.Fun_67;
            DataFrame.Frame[2] = src_station;
            DataFrame.Frame[3] = dest_station;
            DataFrame.Frame[4] = TranNo;
            DataFrame.Frame[5] = Modbus_Functions.Fun1;
            DataFrame.Frame[6] = 3;
            DataFrame.Length = 7;
            Add_crc();
            Expected_reply_length = 0;
            return Expected_reply_length;
        }

        /// <summary>
        /// Wraps a write-multiple-registers request (sub-function Fun16) after the Bxn header:
        /// start register at bytes 6 and 7 and register count at 8 and 9, both high byte first,
        /// byte count at 10, then each value high byte first. For 3 registers byte 10 is 6, values
        /// fill bytes 11 to 16, and Length is 11 + 6 = 17 before the CRC.
        /// </summary>
        public int Subfun10_cmd(byte target_station, byte src_station, byte dest_station, int startingRegister, ClsDataFrame_integer registersValue)
        {
            DataFrame.Frame[0] = target_station;
            DataFrame.Frame[1] = Modbus_Functions.Fun_67;
            DataFrame.Frame[2] = src_station;
            DataFrame.Frame[3] = dest_station;
            DataFrame.Frame[4] = TranNo;
            DataFrame.Frame[5] = Modbus_Functions.Fun16;
            DataFrame.Frame[6] = (byte)(startingRegister >> 8);
            DataFrame.Frame[7] = (byte)(startingRegister & 0x0FF);
            DataFrame.Frame[8] = (byte)(registersValue.Length >> 8);
            DataFrame.Frame[9] = (byte)(registersValue.Length & 0x0FF);
            DataFrame.Frame[10] = (byte)(registersValue.Length * 2);
            for (int i = 0; i < registersValue.Length; i++)
            {
                DataFrame.Frame[11 + i * 2] = (byte)(registersValue.Frame[i] >> 8);
                DataFrame.Frame[12 + i * 2] = (byte)(registersValue.Frame[i] & 0x0FF);
            }
            DataFrame.Length = 11 + DataFrame.Frame[10];
            Add_crc();
            Expected_reply_length = 8;
            return Expected_reply_length;
        }

        /// <summary>
        /// Single-register form of the request above, with count fixed at 1 and byte count 2,
        /// giving a 13-byte frame before the CRC.
        /// </summary>
        public int Subfun10_cmd(byte target_station, byte src_station, byte dest_station, int startingRegister, int registerValue)
        {
            DataFrame.Frame[0] = target_station;
            DataFrame.Frame[1] = Modbus_Functions.Fun_67;
            DataFrame.Frame[2] = src_station;
            DataFrame.Frame[3] = dest_station;
            DataFrame.Frame[4] = TranNo;
            DataFrame.Frame[5] = Modbus_Functions.Fun16;
            DataFrame.Frame[6] = (byte)(startingRegister >> 8);
            DataFrame.Frame[7] = (byte)(startingRegister & 0x0FF);
            DataFrame.Frame[8] = 0;
            DataFrame.Frame[9] = 1;
            DataFrame.Frame[10] = 2;
            DataFrame.Frame[11] = (byte)(registerValue >> 8);
            DataFrame.Frame[12] = (byte)(registerValue & 0x0FF);
            DataFrame.Length = 13;
            Add_crc();
            Expected_reply_length = 8;
            return Expected_reply_length;
        }
    }


    /// <summary>
    /// Unlike BxnMsg, this type is the frame itself, and its header identifies devices by
    /// three-byte SIDs, which moves the sub-function to byte 8 and all following data three bytes
    /// later than in BxnMsg.
    /// </summary>
    public class BxnMsgV5 : ClsDataFrame
    {
        int _tranNo = 0;
        public byte TranNo { get { byte val = (byte)_tranNo++; if (_tranNo > 255) _tranNo = 0; return val; } }

        /// <summary>
        /// Writes the eight-byte header: target SID in bytes 0 to 2, command in byte 3, source SID
        /// in bytes 4 to 6 and a transaction number in byte 7. Only the first three bytes of each
        /// Xarray are used, so each must hold at least three.
        /// </summary>
        void Setup_SID(SID targetDevice, SID sourceDevice, byte bxnCommand)
        {
            byte[] xx = targetDevice.Xarray;
            Frame[0] = xx[0];
            Frame[1] = xx[1];
            Frame[2] = xx[2];
            Frame[3] = bxnCommand;
            xx = sourceDevice.Xarray;
            Frame[4] = xx[0];
            Frame[5] = xx[1];
            Frame[6] = xx[2];
            Frame[7] = TranNo;
        }

        public BxnMsgV5() : base(256)
        { }

        /// <summary>
        /// The function code sits at byte 3 in this layout, so BxnMsg.IsBxnMsg would read the wrong
        /// byte for these frames.
        /// </summary>
        public static bool IsBxnMsg(ClsDataFrame fr)
        {
            return (fr.Frame[3] == Modbus_Functions.Fun_67 | fr.Frame[3] == Modbus_Functions.Fun_68);
        }

        /// <summary>
        /// Keep-alive is sub-function Fun1 with code 1, ten bytes before the CRC, and it expects a
        /// 12-byte reply.
        /// </summary>
        public int Subfun_01_keepAliveMsg(SID targetDevice, SID srcDevice)
        {
            Setup_SID(targetDevice, srcDevice, Modbus_Functions.Fun_67);
            Frame[8] = Modbus_Functions.Fun1;
            Frame[9] = 1;
            Length = 10;
            Add_crc();
            Expected_reply_length = 12;
            return Expected_reply_length;
        }

        /// <summary>
        /// For 2 registers byte 13 is 4, values fill bytes 14 to 17, and Length is 14 + 4 = 18
        /// before the CRC.
        /// </summary>
        public int Subfun10_cmd(SID targetDevice, SID srcDevice, int startingRegister, ClsDataFrame_integer registersValue)
        {
            Setup_SID(targetDevice, srcDevice, Modbus_Functions.Fun_67);
            Frame[8] = Modbus_Functions.Fun16;
            Frame[9] = (byte)(startingRegister >> 8);
            Frame[10] = (byte)(startingRegister & 0x0FF);
            Frame[11] = (byte)(registersValue.Length >> 8);
            Frame[12] = (byte)(registersValue.Length & 0x0FF);
            Frame[13] = (byte)(registersValue.Length * 2);
            for (int i = 0; i < registersValue.Length; i++)
            {
                Frame[14 + i * 2] = (byte)(registersValue.Frame[i] >> 8);
                Frame[15 + i * 2] = (byte)(registersValue.Frame[i] & 0x0FF);
            }
            Length = 14 + Frame[13];
            Add_crc();
            Expected_reply_length = 12;
            return Expected_reply_length;
        }

        /// <summary>
        /// Single-register write: count 1, byte count 2, value in bytes 14 and 15, Length 16.
        /// </summary>
        public int Subfun10_cmd(SID targetDevice, SID srcDevice, int startingRegister, int registerValue)
        {
            Setup_SID(targetDevice, srcDevice, Modbus_Functions.Fun_67);
            Frame[8] = Modbus_Functions.Fun16;
            Frame[9] = (byte)(startingRegister >> 8);
            Frame[10] = (byte)(startingRegister & 0x0FF);
            Frame[11] = 0;
            Frame[12] = 1;
            Frame[13] = 2;
            Frame[14] = (byte)(registerValue >> 8);
            Frame[15] = (byte)(registerValue & 0x0FF);
            Length = 16;
            Add_crc();
            Expected_reply_length = 12;
            return Expected_reply_length;
        }

        /// <summary>
        /// Read request (sub-function Fun3) with start and count in bytes 9 to 12. The expected
        /// reply grows by two bytes per register, so reading 5 registers returns 12 + 10 = 22.
        /// </summary>
        public int Subfun03_cmd(SID targetDevice, SID srcDevice, int startingRegister, int noOfRegister)
        {
            Setup_SID(targetDevice, srcDevice, Modbus_Functions.Fun_67);
            Frame[8] = Modbus_Functions.Fun3;
            Frame[9] = (byte)(startingRegister >> 8);
            Frame[10] = (byte)(startingRegister & 0x0FF);
            Frame[11] = (byte)(noOfRegister >> 8);
            Frame[12] = (byte)(noOfRegister & 0x0FF);
            Length = 13;
            Add_crc();
            Expected_reply_length = 12 + noOfRegister * 2;
            return Expected_reply_length;
        }
    }


    /// <summary>
    /// Plain settable record with no behaviour of its own.
    /// </summary>
    public class BxnTargetStation
    {
        public byte ModbusNo { get; set; }
        public int StartingReg { get; set; }
        public int RegCnt { get; set; }
        public int CheckSum { get; set; }

    }

    public class BxnSendMsg
    {
        public ClsDataFrame DataFrame { get; set; }
        public int SendOutTimes { get; set; }    // No. of times send out this msg
        public DateTime NextAccess_time { get; set; }

        /// <summary>
        /// Stores data.ObjectCopy() rather than the caller's frame. It starts with no sends and a
        /// next access time of the construction moment.
        /// </summary>
        public BxnSendMsg(ClsDataFrame data)
        {
            DataFrame = data.ObjectCopy();
            SendOutTimes = 0;
            NextAccess_time = DateTime.Now;
        }

        /// <summary>
        /// MemberwiseClone copies the count and the time; DataFrame is then replaced by its own
        /// ObjectCopy, so the clone does not hold the original's frame reference.
        /// </summary>
        public BxnSendMsg ObjectCopy()
        {
            BxnSendMsg v = (BxnSendMsg)this.MemberwiseClone();
            v.DataFrame = DataFrame.ObjectCopy();
            return v;
        }
    }

    // bypassn message cnt
    public class StationCounter
    {
        public int StationNo { get; set; }
        public int TotalMsg { get; set; }
        public int OKMsg { get; set; }
        public int FailMsg { get; set; }
        public int RejectMsg { get; set; }  // send exceeds sendOutTimes_max
        public int[] SendMsg { get; set; }  // 0..sendOut-1: No. of receive of it; sendOutTimes_max: No. of send out more than that

        public StationCounter(int stationNo, int sendOutTimes_max)
        {
            // The station this counter is for: StationCounters passes each index of its array.
            StationNo = stationNo;
            TotalMsg = 0;
            OKMsg = 0;
            FailMsg = 0;
            RejectMsg = 0;
            // One slot for each send count from 0 to sendOutTimes_max, so a maximum of 3 gives
            // four slots, indices 0 to 3.
            SendMsg = new int[sendOutTimes_max + 1];
        }

        /// <summary>
        /// Zeroes every tally and each SendMsg slot in place, keeping StationNo and the array size
        /// set by the constructor.
        /// </summary>
        public void ResetCnt()
        {
            TotalMsg = 0;
            OKMsg = 0;
            FailMsg = 0;
            RejectMsg = 0;
            for (int i = 0; i < SendMsg.Length; i++)
                SendMsg[i] = 0;
        }
    }

}
