namespace RALVAVIK.Lib.Comm.Modbus.Bxn
{
    /// <summary>
    /// Modbus function codes as they stand in a frame's function byte.
    /// </summary>
    public static class Modbus_Functions
    {
        public const byte Fun_1 = 0x01, Fun_3 = 0x03, Fun_4 = 0x04, Fun_5 = 0x05, Fun_6 = 0x06, Fun_16 = 0x10;
        public const byte Fun1 = Fun_1, Fun3 = Fun_3, Fun16 = Fun_16;
        public const byte Fun_67 = 0x43, Fun_68 = 0x44;
    }
}
