/*
 * Message kinds that pair command and reply for functions 1, 3, 4, 5, 6 and 16, plus extra 67
 * commands and a 68 acknowledgement; No_msg is zero.
 */
namespace RALVAVIK.Lib.Comm.Modbus
{
    public enum Modbus_Functions
    {
        No_msg,
        Fun_1_cmd, Fun_1_reply,
        Fun_3_cmd, Fun_3_reply,
        Fun_4_cmd, Fun_4_reply,
        Fun_5_cmd, Fun_5_reply,
        Fun_6_cmd, Fun_6_reply,
        Fun_16_cmd, Fun_16_reply,
        Fun_67_16_cmd,
        Fun_67_KeepAlive_cmd,
        Fun_67_EnableBxn_cmd,
        Fun_67_DisableBxn_cmd,
        Fun_68_ack
    }
}
