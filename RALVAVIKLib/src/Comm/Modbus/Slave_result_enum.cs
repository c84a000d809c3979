/*
 * Two-way outcome: Valid is the zero default, Invalid is one.
 */
namespace RALVAVIK.Lib.Comm.Modbus
{
    public enum Slave_result_enum
    {
        Valid,
        Invalid
    }
}
