/*
 * Models a DL_B3x-based Modbus device whose poll is a single holding-register block read and whose
 * configuration write yields no frames.
 */
using System.Collections.Generic;
using RALVAVIK.Lib.Comm;
using RALVAVIK.Lib.Comm.Modbus;

namespace RALVAVIK.Lib.Devices
{
    public class DL_TCx : DL_B3x, I_device
    {
        
        const int tc_start = 256;
        const int tc_length = 51;

        const int b33_start = 128;
        const int b33_length = 2;


        public override List<ClsDataFrame> Polling_cmd()
        {
            List<ClsDataFrame> frame_list = new List<ClsDataFrame>();

            Modbus_dataFrame modbus_fun03 = new Modbus_dataFrame();
            // One function 03 request of 51 registers starting at 256 reads addresses 256 to 306.
            modbus_fun03.Modbus_fun03_cmd(Modbus_No, tc_start, tc_length);
            frame_list.Add(modbus_fun03.DataFrame);

            return frame_list;
        }
        public List<ClsDataFrame> Write_config()
        {
            // Yields null, not an empty list, so any caller must test for null before use.
            return null;
        }



        public DL_TCx(byte xModbus_no)
            :base(xModbus_no, hreg_maxlength: 1024,default_length:1024,preset_first_addr:256)
        {
            SpecificType = TJ_products.S_types.DL_TCx;
            GenericType = TJ_products.G_type.modbus;
            DeviceStatus = Device_status.enable;
        }
    }
}
