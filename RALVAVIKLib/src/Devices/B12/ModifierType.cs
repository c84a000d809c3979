/*
 * Input modifiers: RisingEdge, FallingEgde, Not, LongPress, or Nothing.
 */
namespace RALVAVIK.Lib.Devices.B12
{
    public enum ModifierType
    {
        RisingEdge,
        FallingEgde,
        Not,
        LongPress,
        Nothing

    }
}
