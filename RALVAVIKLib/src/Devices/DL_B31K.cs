/*
 * Models a DL_B3x-based Modbus device whose poll and write lists extend frames the base class
 * already builds, appending device-specific frames at the end.
 */
using System.Collections.Generic;
using RALVAVIK.Lib.Comm;
using RALVAVIK.Lib.Comm.Modbus;

namespace RALVAVIK.Lib.Devices
{
    public class DL_B31K : DL_B3x, I_device
    {
        const int b33_start = 128;
        const int b33_length = 16;

        public override List<ClsDataFrame> Polling_cmd()
        {
            // Starts from the base poll frames and appends one function 03 read of 16 holding
            // registers, 128 to 143.
            var frame_list = Polling_data();
            Modbus_dataFrame modbus_fun03 = new Modbus_dataFrame();
            modbus_fun03.Modbus_fun03_cmd(Modbus_No, b33_start, b33_length);
            frame_list.Add(modbus_fun03.DataFrame);

            return frame_list;
        }
        public List<ClsDataFrame> Write_config()
        {
            var frame_list = Write_tc9_config();
            var ch_setting = Write_mode_setting();
            // Appending keeps list order: all config frames first, then all mode setting frames.
            for (int i = 0; i <= ch_setting.Count - 1; i++)
            {
                frame_list.Add(ch_setting[i]);
            }

            return frame_list;
        }


        public DL_B31K(byte xModbus_no)
            : base(xModbus_no, hreg_maxlength: 1024 * 2, default_length: 1024 * 2, preset_first_addr: 1024)
        {
            SpecificType = TJ_products.S_types.DL_B31K;
            GenericType = TJ_products.G_type.modbus;
            DeviceStatus = Device_status.enable;
        }
    }
}
