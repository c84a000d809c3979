/*
 * Delegate that takes an object array and returns an int result.
 */
namespace RALVAVIK.Lib.Tools
{
    public delegate int g2Fun(object[] arr);
}
