/*
 * Supplies the option lists used to show and encode device settings. Each builder returns a
 * freshly created DataTable with two columns, xDisplay for the shown text or image name and xValue
 * for the value that goes with it, one row per choice. Callers either call a builder directly or
 * pass its exact method name to GetTableByNeme, which finds and runs it through reflection. The
 * _ext builders take a base table and append a "no change" row with 65535; this works because
 * every builder allocates a new table, so appending never alters another caller's copy. The Img_
 * builders pair image names with values and mostly end with a catch-all "unknown" row.
 */
using System;
using System.Data;
using System.Reflection;

namespace RALVAVIK.Lib.Devices
{
    /// <summary>
    /// Holds no state; every member is a static method, so no instance is ever needed.
    /// </summary>
    public class Dravera_datatable
    {

        /// <summary>
        /// Looks up a public method of this class by its exact, case-sensitive name and invokes it
        /// with a null target and no arguments, which works only for the static parameterless
        /// builders below; for example "Table_power" returns the two-row off/on table. A name that
        /// matches nothing leaves _Method null, so the Invoke call throws, and passing
        /// "GetTableByNeme" itself fails on the argument count.
        /// </summary>
        public static DataTable GetTableByNeme(string xName)
        {
            Type _Type = typeof(Dravera_datatable);

            MethodInfo _Method = _Type.GetMethod(xName);

            DataTable _dt = (DataTable)_Method.Invoke(null, new object[] { });

            return _dt;
        }


        #region AC unit setting
        public static DataTable Table_tempType()
        {
            // Both columns are added without a type, so they hold strings; here the value is the
            // lowercase unit word rather than a number.
            DataTable dt = new DataTable();
            dt.Columns.Add("xDisplay");
            dt.Columns.Add("xValue");

            dt.Rows.Add("Celsius", "celsius");
            dt.Rows.Add("Fahrenheit", "fahrenheit");
            return dt;
        }

        public static DataTable Table_power()
        {
            // Off is 0 and on is 1, the same pair that Img_power maps to its powerOn and powerOff
            // images.
            DataTable dt = new DataTable();
            dt.Columns.Add("xDisplay");
            dt.Columns.Add("xValue");

            dt.Rows.Add("off", "0");
            dt.Rows.Add("on", "1");

            return dt;
        }
        public static DataTable Table_airconMode()
        {
            // Values are 0, 1, 2 and 4, with no 3, so a mode cannot be found by row index and must
            // be looked up through xValue; Img_airconMode uses the same four values.
            DataTable dt = new DataTable();
            dt.Columns.Add("xDisplay");
            dt.Columns.Add("xValue");

            dt.Rows.Add("cooling", "0");
            dt.Rows.Add("heating", "1");
            dt.Rows.Add("fan", "2");
            dt.Rows.Add("dry", "4");
            return dt;
        }
        public static DataTable Table_fanSpeed()
        {
            // Off is 0 and each other speed is a distinct power of two (1, 2, 4, 8); Img_fanSpeed
            // reuses these values, and Img_fanSpeed_relay covers all but auto.
            DataTable dt = new DataTable();
            dt.Columns.Add("xDisplay");
            dt.Columns.Add("xValue");

            dt.Rows.Add("off", "0");
            dt.Rows.Add("low", "1");
            dt.Rows.Add("mid", "2");
            dt.Rows.Add("high", "4");
            dt.Rows.Add("auto", "8");
            return dt;
        }
        public static DataTable Table_fanSpeedNumberFormat()
        {
            // Each "show always" value is its "show when AUTO" partner plus 32768 (0x8000):
            // internal 1 becomes 32769, external 0-15 goes from 0 to 32768, and external 0-255
            // goes from 2 to 32770.
            DataTable dt = new DataTable();
            dt.Columns.Add("xDisplay");
            dt.Columns.Add("xValue");

            dt.Rows.Add("internal status, show when AUTO", "1");
            dt.Rows.Add("internal status, show always", "32769");
            dt.Rows.Add("external status (step 0 - 15), show when AUTO", "0");
            dt.Rows.Add("external status (step 0 - 15), show always", "32768");
            dt.Rows.Add("external status (step 0 - 255), show when AUTO", "2");
            dt.Rows.Add("external status (step 0 - 255), show always", "32770");

            return dt;
        }
        public static DataTable Table_tempMode()
        {
            // Three choices coded 0 to 2; Table_tempType and Table_select_Celsius hold related
            // unit choices with other encodings, words and 0/1 respectively.
            DataTable dt = new DataTable();
            dt.Columns.Add("xDisplay");
            dt.Columns.Add("xValue");

            dt.Rows.Add("Celsius and Fehrenheit selectable", "0");
            dt.Rows.Add("Celsius only", "1");
            dt.Rows.Add("Fehrenheit only", "2");


            return dt;
        }
        #endregion


        #region 1.2.?A Preset temperature
        //*************** SET TEMPERATURE ***********************************************************************

        public static DataTable Table_presetTemp()
        {
            // Values are degrees times ten: "35 deg C" is stored as 350 and "16 deg C" as 160,
            // giving 20 rows in one-degree steps with no half degrees.
            DataTable dt = new DataTable();
            dt.Columns.Add("xDisplay");
            dt.Columns.Add("xValue");

            dt.Rows.Add("35 deg C", "350");
            dt.Rows.Add("34 deg C", "340");
            dt.Rows.Add("33 deg C", "330");
            dt.Rows.Add("32 deg C", "320");
            dt.Rows.Add("31 deg C", "310");
            dt.Rows.Add("30 deg C", "300");
            dt.Rows.Add("29 deg C", "290");
            dt.Rows.Add("28 deg C", "280");
            dt.Rows.Add("27 deg C", "270");
            dt.Rows.Add("26 deg C", "260");
            dt.Rows.Add("25 deg C", "250");
            dt.Rows.Add("24 deg C", "240");
            dt.Rows.Add("23 deg C", "230");
            dt.Rows.Add("22 deg C", "220");
            dt.Rows.Add("21 deg C", "210");
            dt.Rows.Add("20 deg C", "200");
            dt.Rows.Add("19 deg C", "190");
            dt.Rows.Add("18 deg C", "180");
            dt.Rows.Add("17 deg C", "170");
            dt.Rows.Add("16 deg C", "160");


            return dt;
        }


        /// <summary>
        /// Builds the Fahrenheit list with a loop instead of literal rows, using the same times-ten
        /// encoding as the Celsius table.
        /// </summary>
        public static DataTable Table_presetTemp_F()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("xDisplay");
            dt.Columns.Add("xValue");

            // Counts down from 95 to 60 inclusive, 36 rows; for i = 72 the row is "72 deg F" with
            // value "720".
            for (int i = 95; i >= 60; i--)
                dt.Rows.Add(i.ToString() + " deg F", (i * 10).ToString());

            return dt;
        }


        #endregion


        #region 1.2.? Room temperatire compensation
        public static DataTable Table_compensation()
        {
            // Positive offsets are stored as the plain number and negative ones as their 16-bit
            // two's complement: -1 becomes 65536 - 1 = 65535 and -8 becomes 65528. Unlike the
            // preset tables these are whole degrees, not tenths.
            DataTable dt = new DataTable();
            dt.Columns.Add("xDisplay");
            dt.Columns.Add("xValue");

            dt.Rows.Add("+8 deg C", "8");
            dt.Rows.Add("+7 deg C", "7");
            dt.Rows.Add("+6 deg C", "6");
            dt.Rows.Add("+5 deg C", "5");
            dt.Rows.Add("+4 deg C", "4");
            dt.Rows.Add("+3 deg C", "3");
            dt.Rows.Add("+2 deg C", "2");
            dt.Rows.Add("+1 deg C", "1");
            dt.Rows.Add("0 deg C", "0");
            dt.Rows.Add("-1 deg C", "65535");
            dt.Rows.Add("-2 deg C", "65534");
            dt.Rows.Add("-3 deg C", "65533");
            dt.Rows.Add("-4 deg C", "65532");
            dt.Rows.Add("-5 deg C", "65531");
            dt.Rows.Add("-6 deg C", "65530");
            dt.Rows.Add("-7 deg C", "65529");
            dt.Rows.Add("-8 deg C", "65528");


            return dt;
        }


        //*******        Fahrenheit    ******************************
        public static DataTable Table_compensation_F()
        {
            // Same encoding as the Celsius offsets over a wider range, +14 down to -14 in 29 rows,
            // so -14 is stored as 65536 - 14 = 65522.
            DataTable dt = new DataTable();
            dt.Columns.Add("xDisplay");
            dt.Columns.Add("xValue");

            dt.Rows.Add("+14 deg F", "14");
            dt.Rows.Add("+13 deg F", "13");
            dt.Rows.Add("+12 deg F", "12");
            dt.Rows.Add("+11 deg F", "11");
            dt.Rows.Add("+10 deg F", "10");
            dt.Rows.Add("+9 deg F", "9");
            dt.Rows.Add("+8 deg F", "8");
            dt.Rows.Add("+7 deg F", "7");
            dt.Rows.Add("+6 deg F", "6");
            dt.Rows.Add("+5 deg F", "5");
            dt.Rows.Add("+4 deg F", "4");
            dt.Rows.Add("+3 deg F", "3");
            dt.Rows.Add("+2 deg F", "2");
            dt.Rows.Add("+1 deg F", "1");
            dt.Rows.Add("0 deg F", "0");
            dt.Rows.Add("-1 deg F", "65535");
            dt.Rows.Add("-2 deg F", "65534");
            dt.Rows.Add("-3 deg F", "65533");
            dt.Rows.Add("-4 deg F", "65532");
            dt.Rows.Add("-5 deg F", "65531");
            dt.Rows.Add("-6 deg F", "65530");
            dt.Rows.Add("-7 deg F", "65529");
            dt.Rows.Add("-8 deg F", "65528");
            dt.Rows.Add("-9 deg F", "65527");
            dt.Rows.Add("-10 deg F", "65526");
            dt.Rows.Add("-11 deg F", "65525");
            dt.Rows.Add("-12 deg F", "65524");
            dt.Rows.Add("-13 deg F", "65523");
            dt.Rows.Add("-14 deg F", "65522");
            return dt;
        }


        public static DataTable Table_source_Thermistor()
        {
            // Selects the temperature sensor: 0 for the built-in one, 1 and 2 for the two external
            // inputs.
            DataTable dt = new DataTable();
            dt.Columns.Add("xDisplay");
            dt.Columns.Add("xValue");



            dt.Rows.Add("built-in", "0");
            dt.Rows.Add("external #1", "1");
            dt.Rows.Add("external #2", "2");


            return dt;
        }

        #endregion



        #region air compressor function models


        #region B10_29 indicating means
        public static DataTable Table_G20xx_setting_LED()
        {
            // Four indicator behaviours coded 0 to 3 in row order, with 0 leaving control to the
            // system.
            DataTable dt = new DataTable();
            dt.Columns.Add("xDisplay");
            dt.Columns.Add("xValue");

            dt.Rows.Add("By system", "0");
            dt.Rows.Add("toggle LED", "1");
            dt.Rows.Add("one second reverse", "2");
            dt.Rows.Add("blanking", "3");

            return dt;
        }
        #endregion

        #region 1.3.C < B10 Manual Switch/LED light>
        public static DataTable Table_G20xx_setting_SW()
        {
            // Row order is not value order: the 0.5 second timeout is 2 and the 1 second timeout
            // is 1, so assuming ascending values by row would swap them.
            DataTable dt = new DataTable();
            dt.Columns.Add("xDisplay");
            dt.Columns.Add("xValue");

            dt.Rows.Add("No timed-off", "0");
            dt.Rows.Add("Toff 0.5 sec", "2");
            dt.Rows.Add("Toff 1 sec", "1");


            return dt;
        }
        #endregion

        #endregion





        #region 1.4.?A Thermostat_B10_29_1.4      Display room or preset tepmperature

        //1.4.2  **********   Variable name: s_display_rm_temp    0x0001**************************************************
        public static DataTable Table_display_temp()
        {
            // 0 shows the room temperature and 1 the preset temperature.
            DataTable dt = new DataTable();
            dt.Columns.Add("xDisplay");
            dt.Columns.Add("xValue");

            dt.Rows.Add("display room temperature", "0");
            dt.Rows.Add("display preset temperature", "1");


            return dt;
        }
        #endregion




        #region 1.5.? Temperature mode


        #region 1.4.5  Variable name:  n_Celsius   ManualVar = 0x29
        public static DataTable Table_select_Celsius()
        {
            // Here 0 means Celsius and 1 Fahrenheit, unlike Table_tempType, which stores the unit
            // words themselves.
            DataTable dt = new DataTable();
            dt.Columns.Add("xDisplay");
            dt.Columns.Add("xValue");

            dt.Rows.Add("temperature in Celsius", "0");
            dt.Rows.Add("temperature in Fehrenheit", "1");

            return dt;
        }
        #endregion

        #endregion

        public static DataTable Img_airconMode()
        {
            // xDisplay holds an image name matched against the same values as Table_airconMode;
            // the last row's value is the literal string "unknown", which no numeric code equals,
            // so that row is reached only by looking up "unknown" itself.
            DataTable dt = new DataTable();
            dt.Columns.Add("xDisplay");
            dt.Columns.Add("xValue");

            dt.Rows.Add("acModeCold", "0");
            dt.Rows.Add("acModeHot", "1");
            dt.Rows.Add("acModeFan", "2");
            dt.Rows.Add("acModeDry", "4");
            dt.Rows.Add("questionMark", "unknown");

            return dt;
        }
        public static DataTable Img_power()
        {
            // On is listed before off, the reverse of Table_power, so rows must be matched by
            // value rather than by index.
            DataTable dt = new DataTable();
            dt.Columns.Add("xDisplay");
            dt.Columns.Add("xValue");

            dt.Rows.Add("powerOn", "1");
            dt.Rows.Add("powerOff", "0");
            dt.Rows.Add("questionMark", "unknown");

            return dt;
        }
        public static DataTable Img_fanSpeed()
        {
            // Values match Table_fanSpeed one for one, plus the "unknown" row.
            DataTable dt = new DataTable();
            dt.Columns.Add("xDisplay");
            dt.Columns.Add("xValue");

            dt.Rows.Add("fanSpeedOff3", "0");
            dt.Rows.Add("fanSpeedLow", "1");
            dt.Rows.Add("fanSpeedMid", "2");
            dt.Rows.Add("fanSpeedHigh", "4");
            dt.Rows.Add("fanSpeedAuto3", "8");
            dt.Rows.Add("questionMark", "unknown");

            return dt;
        }
        public static DataTable Img_fanSpeed_relay()
        {
            // Has no auto row, so a speed value of 8 finds no match here.
            DataTable dt = new DataTable();
            dt.Columns.Add("xDisplay");
            dt.Columns.Add("xValue");

            dt.Rows.Add("relaySpeedOff", "0");
            dt.Rows.Add("relaySpeedLow", "1");
            dt.Rows.Add("relaySpeedMid", "2");
            dt.Rows.Add("relaySpeedHigh", "4");
            dt.Rows.Add("questionMark", "unknown");

            return dt;
        }

        public static DataTable Img_Valve()
        {
            // 1 selects the open valve image and 0 the closed one.
            DataTable dt = new DataTable();
            dt.Columns.Add("xDisplay");
            dt.Columns.Add("xValue");

            dt.Rows.Add("valveOpen2", "1");
            dt.Rows.Add("valveClosed2", "0");
            dt.Rows.Add("questionMark", "unknown");

            return dt;
        }
        #region 1.2.?
        public static DataTable Img_light()
        {
            // Same values and images as Img_lamp, plus the questionMark row for "unknown".
            DataTable dt = new DataTable();
            dt.Columns.Add("xDisplay");
            dt.Columns.Add("xValue");

            dt.Rows.Add("bulb_yellow", "1");
            dt.Rows.Add("bulb_white", "0");
            dt.Rows.Add("questionMark", "unknown");

            return dt;
        }

        public static DataTable Img_switch()
        {
            // 1 shows the master switch image and 0 a blank one.
            DataTable dt = new DataTable();
            dt.Columns.Add("xDisplay");
            dt.Columns.Add("xValue");

            dt.Rows.Add("B10_Master_1", "1");
            dt.Rows.Add("B10_SW_blank", "0");
            dt.Rows.Add("questionMark", "unknown");

            return dt;
        }

        #endregion

   
        public static DataTable Table_airconMode_ext()
        {
            // Starts from a fresh Table_airconMode and appends "no change" with 65535 (0xFFFF),
            // giving five rows while later calls to the base builder still return four.
            DataTable dt = Table_airconMode();

            dt.Rows.Add("no change", "65535");

            return dt;
        }
        public static DataTable Table_fanSpeed_ext()
        {
            // Six rows: the five fan speeds plus "no change" at 65535.
            DataTable dt = Table_fanSpeed();

            dt.Rows.Add("no change", "65535");

            return dt;
        }
        public static DataTable Table_presetTemp_ext()
        {
            // 21 rows: the 20 Celsius presets plus "no change"; 65535 cannot clash with them since
            // the largest preset value is 350.
            DataTable dt = Table_presetTemp();

            dt.Rows.Add("no change", "65535");

            return dt;
        }
        public static DataTable Table_presetTemp_F_ext()
        {
            // 37 rows: the 36 Fahrenheit presets, largest 950, plus "no change" at 65535.
            DataTable dt = Table_presetTemp_F();

            dt.Rows.Add("no change", "65535");

            return dt;
        }

        public static DataTable Table_enable()
        {
            // Values are 0, 1 and 3, skipping 2, which Table_enable_occupied_mode uses for "last
            // state".
            DataTable dt = new DataTable();
            dt.Columns.Add("xDisplay");
            dt.Columns.Add("xValue");

            dt.Rows.Add("disable", "0");
            dt.Rows.Add("preset temp.", "1");
            dt.Rows.Add("temp. offset", "3");

            return dt;
        }

        #region B10_32/B10_39/B10_49/B10_51/B10_53
        ///*****   enable_occupied_mode  0x317B ***************************************************
        public static DataTable Table_enable_occupied_mode()
        {
            // Shares 0 and 1 with Table_enable but uses 2 for keeping the last state and has no
            // offset option.
            DataTable dt = new DataTable();
            dt.Columns.Add("xDisplay");
            dt.Columns.Add("xValue");

            dt.Rows.Add("disable", "0");
            dt.Rows.Add("preset temp.", "1");
            dt.Rows.Add("last state", "2");

            return dt;
        }

        ///*****   enable_unoccupied_mode        0x317C ***********
        public static DataTable Table_enable_unoccupied_mode()
        {
            // Extends Table_enable's 0, 1 and 3 with the two cycling variants 4 and 5.
            DataTable dt = new DataTable();
            dt.Columns.Add("xDisplay");

            dt.Columns.Add("xValue");

            dt.Rows.Add("disable", "0");
            dt.Rows.Add("preset temp.", "1");
            dt.Rows.Add("temp. offset", "3");
            dt.Rows.Add("cycling - preset temp.", "4");
            dt.Rows.Add("cycling - temp. offset", "5");
            return dt;
        }
        #endregion



        #region input source of room temperature
        public static DataTable Table_select_input_source()  //B10_31
        {
            // 0 takes the room temperature from the on-board input, 1 from a Modbus command.
            DataTable dt = new DataTable();
            dt.Columns.Add("xDisplay");
            dt.Columns.Add("xValue");

            dt.Rows.Add("select on-board input", "0");
            dt.Rows.Add("select modbus command", "1");

            return dt;
        }

        #endregion


        #region B33A_Drift parameter setting
        public static DataTable Table_B33A_temp_range()
        {
            // Listed from widest to narrowest, +/-5 down to +/-3, the value being the span in
            // whole degrees.
            DataTable dt = new DataTable();
            dt.Columns.Add("xDisplay");
            dt.Columns.Add("xValue");

            dt.Rows.Add("+/- 5 deg C", "5");
            dt.Rows.Add("+/- 4 deg C", "4");
            dt.Rows.Add("+/- 3 deg C", "3");

            return dt;
        }

        public static DataTable Table_B33A_temp_range_F()
        {
            // Five Fahrenheit spans, 9 down to 5 degrees.
            DataTable dt = new DataTable();
            dt.Columns.Add("xDisplay");
            dt.Columns.Add("xValue");

            dt.Rows.Add("+/- 9 deg F", "9");
            dt.Rows.Add("+/- 8 deg F", "8");
            dt.Rows.Add("+/- 7 deg F", "7");
            dt.Rows.Add("+/- 6 deg F", "6");
            dt.Rows.Add("+/- 5 deg F", "5");

            return dt;
        }

        public static DataTable Table_B33A_deadband()
        {
            // Only one row, 1 degree, so the list offers no alternative.
            DataTable dt = new DataTable();

            dt.Columns.Add("xDisplay");
            dt.Columns.Add("xValue");

            dt.Rows.Add("1 deg C", "1");

            return dt;
        }

        public static DataTable Table_B33A_deadband_F()
        {
            // Fahrenheit counterpart with its single row of 2 degrees.
            DataTable dt = new DataTable();

            dt.Columns.Add("xDisplay");
            dt.Columns.Add("xValue");

            dt.Rows.Add("2 deg F", "2");

            return dt;
        }
        #endregion

        #region B10_110_G20xx_mbTCP_RTU_table
        public static DataTable Table_RS485_Speed()
        {
            // Baud rates map to codes 0, 1, 2, 4 and 5; 3 is not used, so from 19200 on the code
            // is not the row index.
            DataTable dt = new DataTable();
            dt.Columns.Add("xDisplay");
            dt.Columns.Add("xValue");

            dt.Rows.Add("2400", "0");
            dt.Rows.Add("4800", "1");
            dt.Rows.Add("9600", "2");
            dt.Rows.Add("19200", "4");
            dt.Rows.Add("38400", "5");

            return dt;
        }
        public static DataTable Table_RS485_stopbit()
        {
            // Nonzero codes use only the 0xC0 bits (1.5 is 0xC0, 2 is 0x80), while parity codes
            // use only 0x30 (even 0x20, odd 0x30), so a stop-bit code and a parity code can be
            // added without their bits overlapping.
            DataTable dt = new DataTable();
            dt.Columns.Add("xDisplay");
            dt.Columns.Add("xValue");

            dt.Rows.Add("1", "0");
            dt.Rows.Add("1.5", "192");
            dt.Rows.Add("2", "128");

            return dt;
        }
        public static DataTable Table_RS485_parity()
        {
            // These codes sit in separate bits from the stop-bit codes above.
            DataTable dt = new DataTable();
            dt.Columns.Add("xDisplay");
            dt.Columns.Add("xValue");

            dt.Rows.Add("none", "0");
            dt.Rows.Add("even", "32");
            dt.Rows.Add("odd", "48");

            return dt;
        }
        #endregion


        #region McQuay_Unit

        public static DataTable Table_airconMode_McQuay()
        {
            // Coded 1 to 3 rather than the 0, 1, 2, 4 of Table_airconMode, and has no dry mode, so
            // the two tables are not interchangeable.
            DataTable dt = new DataTable();
            dt.Columns.Add("xDisplay");
            dt.Columns.Add("xValue");

            dt.Rows.Add("cooling", "1");
            dt.Rows.Add("heating", "2");
            dt.Rows.Add("fan", "3");

            return dt;
        }
        public static DataTable Table_fanSpeed_McQuay()
        {
            // Speed codes are 305, 306, 307 and 3903 for auto; Img_fanSpeed_McQuay uses the same
            // codes.
            DataTable dt = new DataTable();
            dt.Columns.Add("xDisplay");
            dt.Columns.Add("xValue");

            dt.Rows.Add("low", "305");
            dt.Rows.Add("mid", "306");
            dt.Rows.Add("high", "307");
            dt.Rows.Add("Auto", "3903");
            return dt;
        }
        public static DataTable Table_fanSpeed_number_McQuay()
        {
            // 16 rows, 0 to 15, where the shown text equals the value.
            DataTable dt = new DataTable();
            dt.Columns.Add("xDisplay");
            dt.Columns.Add("xValue");

            dt.Rows.Add("0", "0");
            dt.Rows.Add("1", "1");
            dt.Rows.Add("2", "2");
            dt.Rows.Add("3", "3");
            dt.Rows.Add("4", "4");
            dt.Rows.Add("5", "5");
            dt.Rows.Add("6", "6");
            dt.Rows.Add("7", "7");
            dt.Rows.Add("8", "8");
            dt.Rows.Add("9", "9");
            dt.Rows.Add("10", "10");
            dt.Rows.Add("11", "11");
            dt.Rows.Add("12", "12");
            dt.Rows.Add("13", "13");
            dt.Rows.Add("14", "14");
            dt.Rows.Add("15", "15");


            return dt;
        }
        public static DataTable Table_presetTemp_McQuay()
        {
            // Same rows and times-ten values as Table_presetTemp but built separately, so changing
            // one leaves the other as it is.
            DataTable dt = new DataTable();
            dt.Columns.Add("xDisplay");
            dt.Columns.Add("xValue");

            dt.Rows.Add("35 deg C", "350");
            dt.Rows.Add("34 deg C", "340");
            dt.Rows.Add("33 deg C", "330");
            dt.Rows.Add("32 deg C", "320");
            dt.Rows.Add("31 deg C", "310");
            dt.Rows.Add("30 deg C", "300");
            dt.Rows.Add("29 deg C", "290");
            dt.Rows.Add("28 deg C", "280");
            dt.Rows.Add("27 deg C", "270");
            dt.Rows.Add("26 deg C", "260");
            dt.Rows.Add("25 deg C", "250");
            dt.Rows.Add("24 deg C", "240");
            dt.Rows.Add("23 deg C", "230");
            dt.Rows.Add("22 deg C", "220");
            dt.Rows.Add("21 deg C", "210");
            dt.Rows.Add("20 deg C", "200");
            dt.Rows.Add("19 deg C", "190");
            dt.Rows.Add("18 deg C", "180");
            dt.Rows.Add("17 deg C", "170");
            dt.Rows.Add("16 deg C", "160");


            return dt;
        }
        public static DataTable Img_fanSpeed_McQuay()
        {
            // Uses "error" instead of "questionMark" as the image for the "unknown" value.
            DataTable dt = new DataTable();
            dt.Columns.Add("xDisplay");
            dt.Columns.Add("xValue");

            dt.Rows.Add("fanSpeedLow", "305");
            dt.Rows.Add("fanSpeedMid", "306");
            dt.Rows.Add("fanSpeedHigh", "307");
            dt.Rows.Add("fanSpeedAuto", "3903");

            dt.Rows.Add("error", "unknown");

            return dt;
        }
        public static DataTable Img_airconMode_McQuay()
        {
            // Image values follow Table_airconMode_McQuay's 1 to 3, with the same "error" fallback
            // row.
            DataTable dt = new DataTable();
            dt.Columns.Add("xDisplay");
            dt.Columns.Add("xValue");

            dt.Rows.Add("acModeCold", "1");
            dt.Rows.Add("acModeHot", "2");
            dt.Rows.Add("acModeFan", "3");
            dt.Rows.Add("error", "unknown");

            return dt;
        }
        #endregion




        #region Device_list_type 1: For master
        //--------------------------------------------MASTER  device type------------------------------
        public static DataTable Table_B10_masters()
        {
            // Values come from the B10VM.DeviceType enum instead of string literals, so they
            // follow that enum's definitions.
            DataTable dt = new DataTable();
            dt.Columns.Add("xDisplay");
            dt.Columns.Add("xValue");

            dt.Rows.Add("DL-B10A", Devices.B10.B10VM.DeviceType.DL_B10A);
            return dt;
        }
        public static DataTable Table_B12_masters()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("xDisplay");
            dt.Columns.Add("xValue");

            dt.Rows.Add("DL-B12C", Devices.B10.B10VM.DeviceType.DL_B12C);
            return dt;
        }
        #endregion 

        #region Device_list_type 2: For Slave
        //--------------------------------------------SLAVE device type------------------------------
        public static DataTable Table_B10_slave()
        {
            // Five B10 slave types, the last being DL-G20xx, which Table_B12_slave does not list.
            DataTable dt = new DataTable();
            dt.Columns.Add("xDisplay");
            dt.Columns.Add("xValue");

            dt.Rows.Add("DL-B10-ROC8", Devices.B10.B10VM.DeviceType.DL_B10_ROC8);
            dt.Rows.Add("DL-B10-RM2D", Devices.B10.B10VM.DeviceType.DL_B10_RM2D);
            dt.Rows.Add("DL-B10-RM5D", Devices.B10.B10VM.DeviceType.DL_B10_RM5D);
            dt.Rows.Add("DL-B10-RM54", Devices.B10.B10VM.DeviceType.DL_B10_RM54);
            dt.Rows.Add("DL-G20xx", Devices.B10.B10VM.DeviceType.DL_G20xx);
            return dt;
        }

        public static DataTable Table_B12_slave()
        {
            // Four B12 slave types mirroring the B10 list without the G20xx entry.
            DataTable dt = new DataTable();
            dt.Columns.Add("xDisplay");
            dt.Columns.Add("xValue");

            dt.Rows.Add("DL-B12-ROC8", Devices.B10.B10VM.DeviceType.DL_B12_ROC8);
            dt.Rows.Add("DL-B12-RM2D", Devices.B10.B10VM.DeviceType.DL_B12_RM2D);
            dt.Rows.Add("DL-B12-RM5D", Devices.B10.B10VM.DeviceType.DL_B12_RM5D);
            dt.Rows.Add("DL-B12-RM54", Devices.B10.B10VM.DeviceType.DL_B12_RM54);
            return dt;
        }
        #endregion



        #region 1.4.12 Display light_2.2.?A lamp light
        //********** light ON/OFF img ***************************************
        public static DataTable Img_lamp()
        {
            // Same two images as Img_light but with no "unknown" row, so a value other than 0 or 1
            // finds no row.
            DataTable dt = new DataTable();
            dt.Columns.Add("xDisplay");
            dt.Columns.Add("xValue");

            dt.Rows.Add("bulb_yellow", "1");
            dt.Rows.Add("bulb_white", "0");
            return dt;
        }
        #endregion
    }

}
