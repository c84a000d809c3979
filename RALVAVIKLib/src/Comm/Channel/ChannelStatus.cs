/*
 * Names the two link states a channel can have: disconnected (0) and connected (1).
 */
namespace RALVAVIK.Lib.Comm.Channel
{
    public enum ChannelStatus
    {
        disconnected,
        connected
    }
}
