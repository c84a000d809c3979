/*
 * Four connection states, running from connected through trying to connect to failures.
 */
namespace RALVAVIK.Lib.Comm
{
    public enum ConnectionStatus
    {
        Connected,
        TryToConnect,
        FailedToConnect,
        FailedToCommunicate
    }
}
