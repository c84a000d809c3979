/*
 * Models a DL_B3x-based Modbus device polled with a single read of eight holding registers; its
 * register write offers no frames and throws on every call.
 */
using System;
using System.Collections.Generic;
using RALVAVIK.Lib.Comm;
using RALVAVIK.Lib.Comm.Modbus;

namespace RALVAVIK.Lib.Devices
{
    public class DL_MG : DL_B3x, I_device
    {
        const int mg_start = 0;
        /// <summary>
        /// Last address follows from start and length: 0 + 8 - 1 = 7.
        /// </summary>
        const int mg_last = 7;
        const int mg_length = 8;

        /// <summary>
        /// One function 03 read of holding registers 0 to 7 (8 registers).
        /// </summary>
        public override List<ClsDataFrame> Polling_cmd()
        {
            List<ClsDataFrame> frame_list = new List<ClsDataFrame>();

            Modbus_dataFrame modbus_fun03 = new Modbus_dataFrame();
            modbus_fun03.Modbus_fun03_cmd(Modbus_No, mg_start, mg_length);
            frame_list.Add(modbus_fun03.DataFrame);

            return frame_list;
        }
        public List<ClsDataFrame> Write_reg()
        {
            // Write_reg never returns frames; every call throws.
            throw new Exception("DL-MG exception: write_reg");
        }


        public DL_MG(byte xModbus_no)
            :base(xModbus_no, hreg_maxlength: 1024, default_length: 1024,preset_first_addr: 0)
        {
            SpecificType = TJ_products.S_types.DL_MG;
            GenericType = TJ_products.G_type.modbus;
            DeviceStatus = Device_status.enable;
        }
    }
}
