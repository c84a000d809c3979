/*
 * Builds Modbus request frames for a B10 device: one holding-register read for polling, and an
 * ordered list of function-16 writes that upload an opcode block. Write_config_file puts the
 * chunked data writes between a program-end marker and a config-start marker. Both markers go to
 * the same base register, so the frames must be sent in list order.
 */
using System.Collections.Generic;
using System.Linq;

using RALVAVIK.Lib.Comm;
using RALVAVIK.Lib.Comm.Modbus;

using static RALVAVIK.Lib.Devices.B10.B10VM;

namespace RALVAVIK.Lib.Devices
{
    public class DL_B10A : DL_modbus
    {
        // *****************************
        // --- register allocations
        // *****************************
        private const int hreg_setting_start = 0;
        private const int hreg_setting_last = 7;
        private const int hreg_setting_length = hreg_setting_last - hreg_setting_start + 1;

        // *****************************
        // --- polling - device type dependent
        // *****************************
        public override List<ClsDataFrame> Polling_cmd()
        {
            List<ClsDataFrame> l = new List<ClsDataFrame>();

            Modbus_dataFrame mc = new Modbus_dataFrame();
            // Function 03 read of 32 holding registers starting at register 0; it is the only
            // frame in the polling list.
            mc.Modbus_fun03_cmd(Modbus_No, hreg_setting_start, 32);
            l.Add(mc.DataFrame);

            return l;
        }

        // *****************************
        // --- write config file
        // *****************************
        /// <summary>
        /// write program end, then the data, then config start
        /// </summary>
        public List<Modbus_dataFrame> Write_config_file(ClsDataFrame_integer xOpCode)
        {
            // Largest number of values one data frame may carry; passed to Append as the chunk
            // limit.
            int code = 32;
            // Base register: both markers are written here, and opcode data starts one register
            // above it.
            int sReg = 2048;

            List<Modbus_dataFrame> l = new List<Modbus_dataFrame>();

            Modbus_dataFrame mc1 = new Modbus_dataFrame();
            mc1.Modbus_fun10_cmd(Modbus_No, sReg, OpCode.xProgram_end);       // touch program-end to program flash
            l.Add(mc1);

            // reg and i start one apart and advance by the same count, so element k of xOpCode
            // always lands in register 2048 + k. If Append returns 32, the first chunk fills
            // registers 2049–2080 and the next starts at i = 33, reg = 2081.
            int reg = sReg + 1;
            int i = 1;
            // The body runs once before the length check, so at least one data frame is built.
            do
            {
                ClsDataFrame_integer b = new ClsDataFrame_integer();
                dynamic count = b.Append(xOpCode, i, code);

                Modbus_dataFrame mc = new Modbus_dataFrame();
                mc.Modbus_fun10_cmd(Modbus_No, reg, b);
                l.Add(mc);

                i += count;
                reg += count;
            } while (i < xOpCode.Length);

            Modbus_dataFrame mc2 = new Modbus_dataFrame();
            mc2.Modbus_fun10_cmd(Modbus_No, sReg, OpCode.xConfig_start);      // touch config start to prepare the configuration
            l.Add(mc2);

            return l;
        }

        // *****************************
        // --- constructor
        // *****************************
        public DL_B10A(byte xModbus_no)
            : base(xModbus_no, 1024, 1024)
        {
            SpecificType = TJ_products.S_types.DL_B10C;
            GenericType = TJ_products.G_type.modbus;
            DeviceStatus = Device_status.enable;
        }
    }
}
