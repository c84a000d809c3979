/*
 * Declares a callback type that receives an IP endpoint argument.
 */
namespace RALVAVIK
{
    public delegate void EndPointDelegate(System.Net.IPEndPoint ee);
}
