/*
 * Selects the channel kind by explicit value: rs_485_type is 0, tcp_client_type is 1.
 */
namespace RALVAVIK.Lib.Comm.Channel
{
    public enum I_channel_type
    {
        rs_485_type = 0,
        tcp_client_type = 1
    }
}
