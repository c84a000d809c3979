/*
 * Holds the holding-register map shared by the B3x thermostat devices and builds Modbus read
 * (function 03) and write (function 16) frames for each block from the local Registers copy. The
 * TC9 block is shifted by tc9_startingAddr: its 16 config registers come first and its 48 data
 * registers follow, and Polling_data reads the data part. Fixed blocks sit above it: config at
 * 256–271, RTC at 263–269 inside that range, and mode settings at 272–351. RtcString decodes the
 * RTC block once a read has filled Registers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using RALVAVIK.Lib.Comm;
using RALVAVIK.Lib.Comm.Modbus;
using RALVAVIK.Lib.Tools;

namespace RALVAVIK.Lib.Devices
{
    public abstract class DL_B3x : DL_modbus
    {
        // *****************************
        // --- register allocations
        // *****************************
        // addresses from 0 to 255 are reserved to TC9
        // it starts from Reg xx (defined in firmware revisions)
        public int tc9_startingAddr { get; set; }

        // *****************************
        // --- RTC
        // *****************************
        private const int rtc_start = 263;
        private const int rtc_last = 269;
        /// <summary>
        /// Seven registers, 263 to 269.
        /// </summary>
        private const int rtc_length = (rtc_last - rtc_start + 1);

        public ClsDataFrame Write_rtc()
        {
            return Modbus_dataFrame.Modbus_fun10_cmd(Registers, rtc_start, rtc_length);
        }

        public ClsDataFrame Read_rtc()
        {
            return Modbus_dataFrame.Modbus_fun03_cmd(Registers, rtc_start, rtc_length);
        }

        public string RtcString
        {
            get
            {
                StringBuilder sb = new StringBuilder();

                try
                {
                    // Register layout read here: 269 year, 268 month, 267 day, 266 weekday, 265
                    // hour, 264 minute, 263 second. Values DateTime rejects, such as month 0 on an
                    // unset clock, throw and are caught below, and the getter then returns the
                    // re-sync message instead of a date.
                    DateTime ts = new DateTime(
                        Registers.HReg[rtc_last], //year,
                        Registers.HReg[rtc_last - 1], //month,
                        Registers.HReg[rtc_last - 2], //day,
                        Registers.HReg[rtc_last - 4], //hr,
                        Registers.HReg[rtc_last - 5], //min,
                        Registers.HReg[rtc_start] //sec,
                        );

                    sb.Append(ClsDateTimeStamp.Get_standardForm(ts));

                    // A weekday register of 1 is Monday through 7 for Sunday; any other value adds
                    // no day name.
                    switch (Registers.HReg[rtc_last - 3])
                    {
                        case 1: sb.Append(" Monday"); break;
                        case 2: sb.Append(" Tuesday"); break;
                        case 3: sb.Append(" Wednesday"); break;
                        case 4: sb.Append(" Thursday"); break;
                        case 5: sb.Append(" Friday"); break;
                        case 6: sb.Append(" Saturday"); break;
                        case 7: sb.Append(" Sunday"); break;
                    }
                }
                catch
                {
                    sb.Append("RTC data not valid, need to re-sync");
                }
                return sb.ToString();
            }
        }

        // *****************************
        // --- mode_setting
        // *****************************
        private const int mode_setting_start = 272;
        private const int mode_setting_last = 351;
        /// <summary>
        /// 351 − 272 + 1 = 80 registers, handed to the multi-frame helpers with 32 as the last
        /// argument, as the other block reads and writes here also do.
        /// </summary>
        private const int mode_setting_length = (mode_setting_last - mode_setting_start + 1);

        public List<ClsDataFrame> Write_mode_setting()
        {
            return Modbus_dataFrame.Modbus_fun10_cmds(Registers, mode_setting_start, mode_setting_length, 32);
        }

        public List<ClsDataFrame> Read_mode_setting()
        {
            return Modbus_dataFrame.Modbus_fun03_cmds(Registers, mode_setting_start, mode_setting_length, 32);
        }

        // *****************************
        // --- B32 config
        // *****************************
        private const int b3x_config_start = 256;
        private const int b3x_config_last = 271;
        private const int b3x_config_length = (b3x_config_last - b3x_config_start + 1);

        public List<ClsDataFrame> Read_b3x_config()
        {
            return Modbus_dataFrame.Modbus_fun03_cmds(Registers, b3x_config_start, b3x_config_length, 32);
        }

        public List<ClsDataFrame> Write_b3x_config()
        {
            List<ClsDataFrame> l = new List<ClsDataFrame>();
            // Writes 256–262 and then 270–271, leaving out 263–269, the RTC block that Write_rtc
            // writes on its own.
            l.Add(Modbus_dataFrame.Modbus_fun10_cmd(Registers, b3x_config_start, 7));
            l.Add(Modbus_dataFrame.Modbus_fun10_cmd(Registers, 270, 2));
            return l;
        }

        // *****************************
        // --- read config
        // *****************************
        public List<ClsDataFrame> Read_tc9_config()
        {
            return Modbus_dataFrame.Modbus_fun03_cmds(Registers, tc9_startingAddr, tc9_config_length, 32);
        }

        public List<ClsDataFrame> Write_tc9_config()
        {
            return Modbus_dataFrame.Modbus_fun10_cmds(Registers, tc9_startingAddr, tc9_config_length, 32);
        }

        private const int tc9_config_start = 0;
        private const int tc9_config_last = 15;
        private const int tc9_config_length = (tc9_config_last - tc9_config_start + 1);

        // *****************************
        // *****************************
        public List<ClsDataFrame> Polling_data()
        {
            // Starts just past the 16 config registers: with tc9_startingAddr 0 this reads
            // registers 16–63, 48 in all.
            return Modbus_dataFrame.Modbus_fun03_cmds(Registers, tc9_config_last + 1 + tc9_startingAddr, tc9_data_length, 32);
        }

        private const int tc9_data_start = 16;
        private const int tc9_data_last = 63;
        private const int tc9_data_length = (tc9_data_last - tc9_data_start + 1);

        // *****************************
        // --- constructor
        // *****************************
        public DL_B3x(byte yModbus_No, int hreg_maxlength, int default_length, int preset_first_addr)
            : base(yModbus_No, hreg_maxlength, default_length)
        {
            // Offset applied to every TC9 address in this class. The subclasses shown pass 0, so
            // TC9 config is registers 0–15 and data is 16–63.
            tc9_startingAddr = preset_first_addr;
        }
    }
}
