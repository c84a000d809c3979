/*
 * Logic polarity: positiveLogic is the zero default, NegativeLogic is one.
 */
namespace RALVAVIK.Lib.Devices.B12
{
    public enum LogicType
    {
        positiveLogic,
        NegativeLogic
    }
}
