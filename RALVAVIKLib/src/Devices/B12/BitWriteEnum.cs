/*
 * Five bit-write kinds, PS, PR, M, R and F, numbered 0 to 4.
 */
namespace RALVAVIK.Lib.Devices.B12
{
    public enum BitWriteEnum
    {
        BitWrite_PS,
        BitWrite_PR,
        BitWrite_M,
        BitWrite_R,
        BitWrite_F
    }
}
