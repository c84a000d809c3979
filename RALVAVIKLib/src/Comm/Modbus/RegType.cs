/*
 * Register type: hReg, iReg, or unknown when neither applies.
 */
namespace RALVAVIK.Lib.Comm.Modbus
{
    public enum RegType
    {
        hReg,
        iReg,
        unknown
    }
}
