/*
 * Selects between a Timer entity (0) and a Counter entity (1).
 */
namespace RALVAVIK.Lib.Devices.B12
{
    public enum EntityEnum
    {
        Timer,
        Counter
    }

}
