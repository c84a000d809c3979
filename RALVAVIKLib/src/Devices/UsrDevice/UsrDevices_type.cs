/*
 * Lists the user device types DL_B10AE (0) and DL_B10_GW1 (1).
 */
namespace RALVAVIK.Lib.Devices.UsrDevice
{
    public enum UsrDevices_type
    {
        DL_B10AE,
        DL_B10_GW1,
    }
}
