/*
 * Result codes that TCP_Channel returns as plain ints: zero for success, and a distinct negative
 * value for each failing step.
 */
namespace RALVAVIK.Lib.Comm
{
    public enum CommErrorCode
    {
        NoError = 0,
        Fail_closeChannel = -1,
        Fail_openChannel = -2,
        Fail_sendData = -3,
        Fail_receiveData = -4,
        Fail_Timedout = -5,
        Fail_Exception = -6
    }
}
