namespace RALVAVIK.Lib.Comm
{
    /// <summary>
    /// Modbus RTU CRC-16 (polynomial 0xA001, start 0xFFFF), sent low byte first after the data.
    /// </summary>
    public static class ClsCRC
    {
        public static int Crc16(byte[] frame, int length)
        {
            int crc = 0xFFFF;
            for (int i = 0; i < length; i++)
            {
                crc ^= frame[i];
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1;
            }
            return crc;
        }

        /// <summary>
        /// Writes the CRC after the first length bytes and returns the new length.
        /// </summary>
        public static int Append_crc(byte[] frame, int length)
        {
            int crc = Crc16(frame, length);
            frame[length] = (byte)(crc & 0xFF);
            frame[length + 1] = (byte)(crc >> 8);
            return length + 2;
        }

        public static void Append_crc(ClsDataFrame df)
        {
            df.Length = Append_crc(df.Frame, df.Length);
        }

        /// <summary>
        /// True when the last two of the length bytes are the CRC of those before them.
        /// </summary>
        public static bool Ck_crc(byte[] frame, int length)
        {
            if (length < 3) return false;
            int crc = Crc16(frame, length - 2);
            return frame[length - 2] == (byte)(crc & 0xFF) && frame[length - 1] == (byte)(crc >> 8);
        }

        public static bool Ck_crc(ClsDataFrame df)
        {
            return Ck_crc(df.Frame, df.Length);
        }
    }
}
