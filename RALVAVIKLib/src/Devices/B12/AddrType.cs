/*
 * Tells whether an address refers to a single bit or a word.
 */
namespace RALVAVIK.Lib.Devices.B12
{
    public enum AddrType
    {
        BitAddr,
        WordAddr
    }
}
