/*
 * Frame protocol kinds; SkimMessage validates only Modbus and accepts any other type as soon as
 * enough bytes are buffered.
 */
namespace RALVAVIK.Lib.Comm
{
    public enum DataFrameType
    {
        Heartbeat,
        Modbus,
        LC_bus,
        Unknown,
        BT2
    }
}
