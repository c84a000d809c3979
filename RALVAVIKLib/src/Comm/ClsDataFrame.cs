/*
 * Holds one byte frame in a fixed-capacity buffer: Frame is the storage and Length counts the
 * bytes in use from index 0. Frames are built with AddByte or Append and split with Remove. They
 * are converted to and from hex text, a tagged text form keyed by DataFrameType, and CRC form
 * through ClsHexString and ClsCRC. Capacity is fixed by the constructor. Two constructors wrap the
 * caller's array instead of copying it, so edits show through to that array. Clear and Remove
 * leave bytes past Length as they were.
 */
using System;
using RALVAVIK.Lib.Tools;

namespace RALVAVIK.Lib.Comm
{
    public class ClsDataFrame
    {
        ///'======== Object to handle data frame
        private readonly int _maxFrameSize;
        private object _sourceDevice;

        public byte[] Frame { get; set; }
        public int Length { get; set; }
        public int Expected_reply_length { get; set; }
        public bool Valid_reply { get; set; }
        public DataFrameType DataFrameType { get; set; }
        public int TargetDeviceNo { get; set; }

        public int MaxFrameSize
        {
            get { return _maxFrameSize; }
        }

        public object SourceDevice
        {
            get { return _sourceDevice; }
            set { _sourceDevice = value; }
        }

        public string DiagFrame
        {
            get { return Diag.Diagframe.DiagFrame(Frame, Length); }
        }

        public string HexString
        {
            get { return ClsHexString.From_byteArray(Frame, 0, Length); }
            // The parsed bytes are written into the existing Frame from index 0, and Length takes
            // the count To_byteArray returns.
            set { Length = ClsHexString.To_byteArray(Frame, value); }
        }

        public string HexSpaceString
        {
            get
            {
                return ClsHexSpaceString.From_byteArray(Frame, 0, Length);
            }
            set
            {
                Length = ClsHexSpaceString.To_byteArray(Frame, value);
            }
        }

        ///For bt2 connection application (bt2 heartbeat, Modbus, LC key pad)

        public string BT2_str
        {
            get
            {
                // Unknown, and any type not listed, falls through the switch, so the getter
                // returns null; a heartbeat has no payload, so only its tag is given.
                string theBT2Str = null;
                switch (DataFrameType)
                {
                    case DataFrameType.LC_bus:
                        theBT2Str = "LC," + HexString;
                        break;
                    case DataFrameType.Modbus:
                        theBT2Str = "MG," + HexString;
                        break;
                    case DataFrameType.Heartbeat:
                        theBT2Str = "HB";
                        break;
                }
                return theBT2Str;
            }
            set
            {
                string[] strArray = null;
                // Length and type are reset before parsing. An unrecognised tag, or a null value
                // whose Split throws into the empty catch, therefore leaves an empty Unknown
                // frame.
                Length = 0;
                DataFrameType = DataFrameType.Unknown;
                
                try
                {
                    strArray = value.Split(',');
                    switch (strArray[0])
                    {
                        case "MG":
                            DataFrameType = DataFrameType.Modbus;
                            // The type is set before the payload is parsed. So "MG" with no comma
                            // sets Modbus, then strArray[1] throws, the catch swallows it, and the
                            // frame is left as Modbus with Length 0.
                            Length = ClsHexString.To_byteArray(Frame, strArray[1]);
                            break;
                        case "LC":
                            DataFrameType = DataFrameType.LC_bus;
                            Length = ClsHexString.To_byteArray(Frame, strArray[1]);
                            break;
                        case "HB":
                            DataFrameType = DataFrameType.Heartbeat;
                            break;
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        public byte[] DataArray
        {
            get
            {
                // Returns a new array of exactly Length bytes, so the caller can change it without
                // touching Frame.
                byte[] r = new byte[Length];
                for (int i1 = 0; i1 < Length; i1++)
                {
                    r[i1] = Frame[i1];
                }
                return r;
            }
        }

        public void Clear()
        {
            // Only the count is reset; old bytes stay in Frame until they are overwritten.
            Length = 0;
        }

        public void ClearAndFill(byte Xdata = 0x00)
        {
            // Every slot up to capacity is overwritten, not just the used part, and then the count
            // is cleared.
            for (int i1 = 0; i1 <= _maxFrameSize - 1; i1++)
            {
                Frame[i1] = Xdata;
            }
            Length = 0;
        }

        public void AddByte(byte Xdata)
        {
            // Precondition: Length must be below MaxFrameSize, or the array index throws
            // IndexOutOfRangeException before Length changes.
            Frame[Length] = Xdata;
            Length += 1;
        }

        public int Append(byte[] fr, int xOffset, int xLen)
        {
            int maxRemaining;
            // Clamps the copy to the free space and returns the count actually copied. For
            // example, capacity 256, Length 250 and xLen 10 copies 6 bytes and returns 6. fr must
            // hold xOffset + xLen bytes, since only the destination side is clamped.
            maxRemaining = _maxFrameSize - Length;
            if (xLen > maxRemaining)
            {
                xLen = maxRemaining;
            }
            for (int i1 = 0; i1 <= xLen - 1; i1++)
            {
                Frame[Length + i1] = fr[xOffset + i1];
            }
            Length += xLen;
            return xLen;
        }

        public void Append(byte[] fr, int xLen)
        {
            int appLen = Append(fr, 0, xLen);
        }

        public void Append(ClsDataFrame fr)
        {
            // Appends only fr's used bytes; when space runs short, the excess is dropped and this
            // overload does not report it.
            int appLen = Append(fr.Frame, 0, fr.Length);
        }

        /// <summary>
        /// shift content left, so removed content is at start
        /// </summary>
        /// <param name="fr"></param>
        /// <param name="xOffset_dst"></param>
        /// <param name="xOffset_src"></param>
        /// <param name="xLen"></param>
        /// <returns></returns>
        public int Remove(byte[] fr, int xOffset_dst, int xOffset_src, int xLen)
        {
            // Copies xLen bytes from xOffset_src into fr, then slides everything after them left
            // to close the gap. For example, Length 10, xOffset_src 2 and xLen 3 moves bytes 5..9
            // to 2..6 and leaves Length 7, with stale copies still sitting at 7..9.
            for (int i1 = 0; i1 <= xLen - 1; i1++)
            {
                fr[xOffset_dst + i1] = Frame[xOffset_src + i1];
            }
            for (int i2 = 0; i2 <= Length - xLen - xOffset_src - 1; i2++)
            {
                Frame[i2 + xOffset_src] = Frame[i2 + xLen + xOffset_src];
            }
            Length -= xLen;
            return xLen;
        }

        /// <summary>
        /// shift content left, so removed content is at start
        /// </summary>
        /// <param name="fr"></param>
        /// <param name="xLen"></param>
        private void Remove(byte[] fr, int xLen)
        {
            // Same as the public Remove with both offsets 0. For example, Length 8 and xLen 3
            // gives fr bytes 0..2, moves 3..7 to 0..4, and leaves Length 5.
            for (int i = 0; i < xLen; i++)
            {
                fr[i] = Frame[i];
            }
            for (int i2 = 0; i2 <= Length - xLen - 1; i2++)
            {
                Frame[i2] = Frame[i2 + xLen];
            }
            Length -= xLen;
        }

        public void Remove(ClsDataFrame fr, int xLen)
        {
            // The removed bytes land at the start of fr's buffer and fr.Length is set to xLen, so
            // whatever fr held before is replaced rather than appended to.
            Remove(fr.Frame, xLen);
            fr.Length = xLen;
        }

        public ClsDataFrame ObjectCopy()
        {
            // MemberwiseClone copies every field, so the SourceDevice reference is shared by both
            // frames. Only Frame gets a new full-capacity array, with the used bytes copied and
            // the rest left zero.
            ClsDataFrame newClsDataFrame = (ClsDataFrame)this.MemberwiseClone();
            newClsDataFrame.Frame = new byte[newClsDataFrame.MaxFrameSize];
            for (int i = 0; i < this.Length; i++)
                newClsDataFrame.Frame[i] = this.Frame[i];
            return newClsDataFrame;
        }

        ///================== Constructor
        public ClsDataFrame(int XframeSize = 256)
        {
            // Capacity defaults to 256 bytes and cannot change afterwards.
            Frame = new byte[XframeSize];
            _maxFrameSize = XframeSize;
            Length = 0;
            DataFrameType = DataFrameType.Unknown;
        }

        public ClsDataFrame(byte[] src, int offset, int length)
        {
            // Capacity equals the copied length, so the new frame starts full and any later Append
            // copies nothing.
            Frame = new byte[length];
            _maxFrameSize = length;
            Length = length;
            DataFrameType = DataFrameType.Unknown;
            // Any failure in the copy, such as offset + length running past the end of src, is
            // rethrown as a plain Exception carrying only the message.
            try
            {
                for (int i1 = 0; i1 < length; i1++)
                {
                    Frame[i1] = src[i1 + offset];
                }
            }
            catch (Exception Ex)
            {
                throw new Exception(Ex.Message);
            }
        }

        public ClsDataFrame(byte[] frame, int Len)
        {
            // The caller's array becomes the storage itself and its length becomes the capacity;
            // Len is taken as given.
            Frame = frame;
            _maxFrameSize = frame.Length;
            Length = Len;
            DataFrameType = DataFrameType.Unknown;
        }

        public ClsDataFrame(byte[] xframe)
        {
            Frame = xframe;
            _maxFrameSize = xframe.Length;
            Length = xframe.Length;
            DataFrameType = DataFrameType.Unknown;
        }

        public void Add_crc()
        {
            // Length becomes the count that ClsCRC.Append_crc returns for this frame.
            Length = ClsCRC.Append_crc(Frame, Length);
        }

        public bool Modbus_validCRC()
        {
            // Only the first Length bytes are passed to the check, so Length must cover the whole
            // reply.
            return ClsCRC.Ck_crc(Frame, Length);
        }
    }
}
