/*
 * Extends the shared B3x map for the B32 model. Polling adds a 16-register read at 128 after the
 * TC9 data reads, and Write_config sends the TC9 config frames followed by the mode-setting
 * frames.
 */
using System.Collections.Generic;

using RALVAVIK.Lib.Comm;
using RALVAVIK.Lib.Comm.Modbus;

namespace RALVAVIK.Lib.Devices
{
    public class DL_B32A : DL_B3x, I_device
    {
        private const int b32_start = 128;
        private const int b32_last = 143;

        /// <summary>
        /// load polling command for a TC9 type device
        /// </summary>
        public override List<ClsDataFrame> Polling_cmd()
        {
            List<ClsDataFrame> l = Polling_data();

            Modbus_dataFrame mc = new Modbus_dataFrame();
            // Reads holding registers 128–143, the span from b32_start to b32_last.
            mc.Modbus_fun03_cmd(Modbus_No, b32_start, 16);
            l.Add(mc.DataFrame);

            return l;
        }

        public List<ClsDataFrame> Write_config()
        {
            // TC9 config frames go first; mode-setting frames are appended after them.
            List<ClsDataFrame> l = Write_tc9_config();

            List<ClsDataFrame> ll = Write_mode_setting();

            for (int i = 0; i <= ll.Count - 1; i++)
            {
                l.Add(ll[i]);
            }

            return l;
        }

        public DL_B32A(byte xModbus_no) : base(xModbus_no, 1024, 1024, 0)
        {
            SpecificType = TJ_products.S_types.DL_B32C;
            GenericType = TJ_products.G_type.modbus;
            DeviceStatus = Device_status.enable;
        }
    }
}
