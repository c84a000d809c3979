/*
 * Five master output forms: on, off, toggle, byte address and word address.
 */
namespace RALVAVIK.Lib.Devices.B12
{
    public enum MasterOutputType
    {
        type_on,
        type_off,
        type_toggle,
        type_byteAddr,
        type_wordAddr
    }
}
