namespace RALVAVIK.Lib.Comm.Modbus
{
    // Specify the role of this program: monitors or simulator
    public enum DeviceRole_enum
    {
        Bxn_src_monitor,
        Bxn_dest_monitor,
        Bxn_dest_simulation,
        Std_monitor,
        Std_simulation
    }
}
