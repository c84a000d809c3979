/*
 * Adds B31A-specific register access on top of the shared B3x map. Polling appends two fixed reads
 * after the TC9 data reads. Config read and write pair a two-register block at 261 with the
 * mode-setting frames. Write_config sends that block before the mode settings, while Read_config
 * requests the mode settings first.
 */
using System.Collections.Generic;

using RALVAVIK.Lib.Comm;
using RALVAVIK.Lib.Comm.Modbus;

namespace RALVAVIK.Lib.Devices
{
    public class DL_B31A : DL_B3x, I_device
    {
        /// <summary>
        /// Registers 261–262, inside the 256–271 config range the base class also addresses.
        /// </summary>
        private const int tc_config_start = 261; // unique
        private const int tc_config_length = 2; // unique

        // polling_data message
        private const int tc_start = 32; // unique
        private const int tc_length = 48; // unique 48 for B31, 64 for B33C

        public override List<ClsDataFrame> Polling_cmd()
        {
            List<ClsDataFrame> l = Polling_data();

            Modbus_dataFrame mc = new Modbus_dataFrame();
            // Function 03 read of holding registers 0–3, added after the base TC9 data frames.
            mc.Modbus_fun03_cmd(Modbus_No, 0, 4);
            l.Add(mc.DataFrame);

            Modbus_dataFrame mc2 = new Modbus_dataFrame();
            // Function 04 read of 15 input registers, 19 to 33.
            mc2.Modbus_fun04_cmd(Modbus_No, 19, 15);
            l.Add(mc2.DataFrame);

            return l;
        }

        public List<ClsDataFrame> Write_config()
        {
            List<ClsDataFrame> l = new List<ClsDataFrame>();

            // Values come from the local register copy, so they must be set there before this
            // frame is built.
            ClsDataFrame_integer d = _regs.Get_HRegs(tc_config_start, tc_config_length);

            Modbus_dataFrame mc = new Modbus_dataFrame();
            mc.Modbus_fun10_cmd(Modbus_No, tc_config_start, d);
            l.Add(mc.DataFrame);

            List<ClsDataFrame> ll = Write_mode_setting();
            for (int i = 0; i <= ll.Count - 1; i++)
            {
                l.Add(ll[i]);
            }
            return l;
        }

        public List<ClsDataFrame> Read_config()
        {
            List<ClsDataFrame> l = Read_mode_setting();
            
            Modbus_dataFrame mc = new Modbus_dataFrame();
            mc.Modbus_fun03_cmd(Modbus_No, tc_config_start, tc_config_length);
            l.Add(mc.DataFrame);
            
            return l;
        }

        // --- constructor
        // *****************************
        // *****************************
        public DL_B31A(byte xModbus_no)
            : base(xModbus_no, 1024, 1024, 0)
        {
            SpecificType = TJ_products.S_types.DL_B31A;
            GenericType = TJ_products.G_type.modbus;
            DeviceStatus = Device_status.enable;
        }
    }
}
