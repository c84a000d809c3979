/*
 * Describes a DL_B3x-based Modbus device that polls one block of holding registers plus a small
 * block read both as holding and as input registers. Polling_cmd builds a new list of three frames
 * per call; Write_config throws, so no configuration frames are available.
 */
using System;
using System.Collections.Generic;
using RALVAVIK.Lib.Comm;
using RALVAVIK.Lib.Comm.Modbus;

namespace RALVAVIK.Lib.Devices
{

    /// <summary>
    /// DL_G20xx 
    /// </summary>
    public class DL_G20xx : DL_B3x, I_device
    {
        //write_config address
        const int hreg_setting_start = 256;
        /// <summary>
        /// The settings range holds 511 - 256 + 1 = 256 registers, matching hreg_setting_length.
        /// </summary>
        const int hreg_setting_last = 511;
        const int hreg_setting_length = 256;


        public override List<ClsDataFrame> Polling_cmd()
        {
            List<ClsDataFrame> frame_list = new List<ClsDataFrame>();

            //fun 03 modbus read hreg addr256, 48
            Modbus_dataFrame modbus_read_hreg256 = new Modbus_dataFrame();
            // 48 registers starting at 256 cover addresses 256 to 303.
            modbus_read_hreg256.Modbus_fun03_cmd(Modbus_No, 256, 48);
            frame_list.Add(modbus_read_hreg256.DataFrame);

            Modbus_dataFrame modbus_read_hreg512 = new Modbus_dataFrame();
            modbus_read_hreg512.Modbus_fun03_cmd(Modbus_No, 512, 3);
            frame_list.Add(modbus_read_hreg512.DataFrame);

            Modbus_dataFrame modbus_awo = new Modbus_dataFrame();
            // Function 04 reads input registers, so this covers 512 to 514 in the input table
            // rather than the holding table read just above.
            modbus_awo.Modbus_fun04_cmd(Modbus_No, 512, 3);
            frame_list.Add(modbus_awo.DataFrame);

            return frame_list;
        }
        public List<ClsDataFrame> Write_config()
        {
            throw new Exception("DL-G20xx exception: write_config");
        }

        

        public DL_G20xx(byte xModbus_no)
            : base(xModbus_no, hreg_maxlength: 1024, default_length: 1024,preset_first_addr: 0)
        {
            SpecificType = TJ_products.S_types.DL_G20xx_M ;
            GenericType = TJ_products.G_type.modbus;
            DeviceStatus = Device_status.enable;
        }
    }
}
