/*
 * Supplies the B12 device layer's lookup tables, opcode constants and data holders, and turns
 * message settings into vCode words. B12_sFun builds display/value DataTables for binding, maps
 * message-command tokens to numeric codes and filters address maps. FunMsgData.Generate_vCode uses
 * those codes, plus a SID written as the words 0x00FF and 0xFF00+device, to emit words through a
 * Cls_vCode_handler. SID packs a 24-bit identifier as three bytes or two words, and
 * B12_installation resolves one per device number with a fallback. MsgSet converts between seven
 * flags and a comma-separated string of the same tokens Get_msgCmd accepts, and the master-data
 * tables rebuild their typed lists from their rows only when Update_list is called.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using RALVAVIK.Lib.Tools;

namespace RALVAVIK.Lib.Devices.B12
{
    /// <summary>
    /// Static helpers shared by the B12 classes below: enum-to-text mapping, message-command codes,
    /// a fixed device catalogue and DataTables whose DisplayMember/ValueMember columns suit list
    /// binding.
    /// </summary>
    public class B12_sFun
    {
        /// <summary>
        /// Maps every FunEnum case to a readable label and any other value to "unknown"; it also
        /// labels nop_fun, rtc_fun, vc_fun and seq_fun, which DT_funCode offers no row for.
        /// </summary>
        public static string FunEnumDesc(FunEnum a)
        {
            switch (a)
            {
                case FunEnum.none_fun:
                    return "None";
                case FunEnum.nop_fun:
                    return "Nop";
                case FunEnum.toggle_fun:
                    return "Toggle";
                case FunEnum.push_fun:
                    return "Push";
                case FunEnum.toff_fun:
                    return "Timed-OFF";
                case FunEnum.rtc_fun:
                    return "Real-time clock";
                case FunEnum.master_fun:
                    return "Master";
                case FunEnum.master_toggle_fun:
                    return "Toggle-Master";
                case FunEnum.and_fun:
                    return "AND";
                case FunEnum.or_fun:
                    return "OR";
                case FunEnum.xor_fun:
                    return "XOR";
                case FunEnum.not_fun:
                    return "NOT";
                case FunEnum.ons_fun:
                    return "ONS";
                case FunEnum.msg_fun:
                    return "Msg";
                case FunEnum.vc_fun:
                    return "Value-changed";
                case FunEnum.rs_fun:
                    return "RS";
                case FunEnum.seq_fun:
                    return "Sequencer";
                case FunEnum.load_fun:
                    return "Load word";
                case FunEnum.mov_fun:
                    return "Move word";
                default:
                    return "unknown";
            }
        }

        /// <summary>
        /// Bit-type commands combine a sub-code (0x0000, 0x1000, 0x2000) with a group flag (0x4000
        /// or 0x8000), so "05-R" gives 0x1000 + 0x8000 = 0x9000; word commands give small values
        /// ("10" gives 0x0010, "03" gives 0x0003). Any other string, including empty, gives 0.
        /// Generate_vCode tells the two groups apart by comparing the result with 99.
        /// </summary>
        public static int Get_msgCmd(string msgCmd)
        {
            int xx = 0;

            switch (msgCmd)
            {
                case "05-PR":
                    xx = 0x0000 + 0x4000;
                    break;
                case "05-PS":
                    xx = 0x1000 + 0x4000;
                    break;
                case "05-M":
                    xx = 0x0000 + 0x8000;
                    break;
                case "05-R":
                    xx = 0x1000 + 0x8000;
                    break;
                case "05-F":
                    xx = 0x2000 + 0x8000;
                    break;
                case "10":
                    xx = 0x0010;
                    break;
                case "03":
                    xx = 0x0003;
                    break;
                default:
                    xx = 0x0000;
                    break;
            }
            return xx;
        }


        /// <summary>
        /// Builds a fresh catalogue on each call with three fixed entries, each recording its R, Q
        /// and D sizes, product code, description and numeric product type.
        /// </summary>
        public static Cls_devicesDBF Generate_deviceDBF()
        {
            Cls_devicesDBF ret = new Cls_devicesDBF();
            ret.DeviceInfo_list.Add(new Cls_deviceInfo() { R_size = 0x00, Q_size = 0x08, D_size = 0x00, ProductCode = "DL-B12-ROC8", ProductDesc = "10A * 8 relay output", ProductType = 13 });
            ret.DeviceInfo_list.Add(new Cls_deviceInfo() { R_size = 0x04, Q_size = 0x04, D_size = 0x00, ProductCode = "DL-B12-UC4", ProductDesc = "4 IN / 4 OUT switch module", ProductType = 17 });
            ret.DeviceInfo_list.Add(new Cls_deviceInfo() { R_size = 0x20, Q_size = 0x20, D_size = 0x00, ProductCode = "DL-B12-RM2D", ProductDesc = "200W x 2 dimmer", ProductType = 14 });
            return ret;
        }







        public static DataTable RegSizeList()
        {
            DataTable ret = new DataTable();
            ret.Columns.Add("DisplayMember");
            ret.Columns.Add("ValueMember");
            ret.Rows.Add(new object[] { "0", 0x00 }); // Rx, Qx types
            ret.Rows.Add(new object[] { "16", 16 }); // Dx types
            ret.Rows.Add(new object[] { "32", 32 });
            ret.Rows.Add(new object[] { "64", 64 });
            ret.Rows.Add(new object[] { "128", 128 });
            return ret;
        }

        public static DataTable DT_addrType()
        {
            DataTable ret = new DataTable();
            ret.Columns.Add("DisplayMember");
            ret.Columns.Add("ValueMember");
            ret.Rows.Add(new object[] { "Bit addr", AddrType.BitAddr });
            ret.Rows.Add(new object[] { "Word addr", AddrType.WordAddr });
            return ret;
        }

        /// <summary>
        /// The untyped columns default to string, so ValueMember holds the FunEnum name (for
        /// example "toggle_fun"); Fun_shortDesc relies on this when it filters by that name.
        /// </summary>
        public static DataTable DT_funCode()
        {
            DataTable ret = new DataTable();
            ret.Columns.Add("DisplayMember");
            ret.Columns.Add("ValueMember");
            ret.Columns.Add("ShortDesc");
            ret.Rows.Add(new object[] { "None", FunEnum.none_fun, "None" });
            ret.Rows.Add(new object[] { "Toggle switch", FunEnum.toggle_fun, "Toggle" });
            ret.Rows.Add(new object[] { "Push button", FunEnum.push_fun, "Push" });
            ret.Rows.Add(new object[] { "RS flip-flop", FunEnum.rs_fun, "RS" });
            // Separator rows reuse none_fun and the "None" short text, so picking one is the same
            // as choosing no function; none_fun therefore appears five times, and a lookup by
            // value gets the first row.
            ret.Rows.Add(new object[] { "-----", FunEnum.none_fun, "None" });
            ret.Rows.Add(new object[] { "Timed-Off delay", FunEnum.toff_fun, "TOFF" });
            ret.Rows.Add(new object[] { "One-scan shot", FunEnum.ons_fun, "One-scan shot" });
            ret.Rows.Add(new object[] { "-----", FunEnum.none_fun, "None" });
            ret.Rows.Add(new object[] { "Master", FunEnum.master_fun, "Master" });
            ret.Rows.Add(new object[] { "Master Toggle", FunEnum.master_toggle_fun, "Master-Toggle" });
            ret.Rows.Add(new object[] { "MSG", FunEnum.msg_fun, "MSG" });
            ret.Rows.Add(new object[] { "-----", FunEnum.none_fun, "None" });
            ret.Rows.Add(new object[] { "Logic AND", FunEnum.and_fun, "AND" });
            ret.Rows.Add(new object[] { "Logic OR", FunEnum.or_fun, "OR" });
            ret.Rows.Add(new object[] { "Logic XOR", FunEnum.xor_fun, "XOR" });
            ret.Rows.Add(new object[] { "Logic NOT", FunEnum.not_fun, "NOT" });
            ret.Rows.Add(new object[] { "-----", FunEnum.none_fun, "None" });
            ret.Rows.Add(new object[] { "Load", FunEnum.load_fun, "Load" });
            ret.Rows.Add(new object[] { "Move", FunEnum.mov_fun, "MOVE" });

            return ret;
        }
        public static DataTable DT_entityEnum()
        {
            DataTable ret = new DataTable();
            ret.Columns.Add("DisplayMember");
            ret.Columns.Add("ValueMember");
            ret.Rows.Add(new object[] { "Timer", EntityEnum.Timer });
            ret.Rows.Add(new object[] { "Counter", EntityEnum.Counter });
            return ret;
        }

        public static DataTable DT_masterOption_bit()
        {
            DataTable ret = new DataTable();
            ret.Columns.Add("DisplayMember");
            ret.Columns.Add("ValueMember");
            ret.Rows.Add(new object[] { "On", "On" });
            ret.Rows.Add(new object[] { "Off", "Off" });
            ret.Rows.Add(new object[] { "Toggle", "Toggle" });
            return ret;
        }

        public static DataTable DT_masterOption_word()
        {
            DataTable ret = new DataTable();
            ret.Columns.Add("DisplayMember");
            ret.Columns.Add("ValueMember");
            ret.Rows.Add(new object[] { "Load", "Load" });
            ret.Rows.Add(new object[] { "Move", "Move" });
            return ret;
        }

        /// <summary>
        /// Enum.Parse is case-sensitive here and throws ArgumentException for text that names no
        /// AddrType member, including an empty string.
        /// </summary>
        public static AddrType Get_addrType(string s)
        {
            return (AddrType)Enum.Parse(typeof(AddrType), s);
        }
        /// <summary>
        /// Copies PhyAddr and Operand from every address-map row whose AddrType text parses to the
        /// requested type into a new Addr table, keeping row order; one unparseable AddrType cell
        /// makes the whole call throw.
        /// </summary>
        public static Addr DT_addr(AddrMap addrMap, AddrType addrType)
        {
            Addr ret = new Addr();
            foreach (DataRow row in addrMap.Rows)
            {
                if (Get_addrType(row["AddrType"].ToString()) == addrType)
                {
                    ret.Rows.Add(new object[] { row["PhyAddr"].ToString(), row["Operand"].ToString() });
                }
            }
            return ret;
        }

        /// <summary>
        /// Adds each item of src to the end of dest in order; src itself is not changed.
        /// </summary>
        public static void Append_vCode(List<Cls_vCode> dest, List<Cls_vCode> src)
        {
            foreach (Cls_vCode x in src)
            {
                dest.Add(x);
            }
        }

        /// <summary>
        /// Writes one console line per entry, the Vcode as four hex digits, a tab, then its Source
        /// text, the same layout Diag_vCode uses.
        /// </summary>
        public static void Pr_vCode(List<Cls_vCode> lines)
        {
            StringBuilder sb = new StringBuilder();

            foreach (Cls_vCode one in lines)
            {
                Console.WriteLine(string.Format("0x{0:X4}\t{1}", one.Vcode, one.Source));
            }
        }
    }

    public class VMAddr
    {
        public AreaEnum Area { get; set; }
        public int Addr { get; set; }
    }
    public class Addr : ClsDataTable
    {
        public Addr()
        {
            Columns.Add("PhyAddr");
            Columns.Add("Operand");
        }

        public void RemoveRow(string xChars)
        {
            for (int i = Rows.Count - 1; i > -1; i--)
            {
                string regionName = Rows[i]["PhyAddr"].ToString().Substring(0, 1);
                if (xChars.IndexOf(regionName) != -1) Rows[i].Delete();
            }

        }
    }

    /// <summary>
    /// Word values used in generated vCode: function codes run from 0xff01 to 0xff13, master pseudo
    /// codes from 0xffe0 to 0xffef, and program/config markers and xSkip lie between 0xfff0 and
    /// 0xffff.
    /// </summary>
    public class OpCode
    {
        public const int xProgram_start = 0xfff0;
        public const int xConfig_start = 0xfff1;
        public const int xConfig_end = 0xfff2;
        public const int xSeq_end = 0xfffe;
        public const int xProgram_end = 0xffff;

        // entity op-code
        public const int xSkip = 0xfff7;

        // function op-code
        public const int xToggle = 0xff01;
        public const int xBell = 0xff02;
        public const int xTOFF = 0xff03;
        public const int xTON = 0xff04;
        public const int xTSHOT = 0xff05;
        public const int xRTC = 0xff06;
        public const int xMaster = 0xff07;
        public const int xONS = 0xff08;
        public const int xMsg = 0xff09;
        public const int xVc = 0xff0a;
        public const int xRS = 0xff0b;
        public const int xSeq = 0xff0c;
        public const int xLoad = 0xff0d;
        public const int xMov = 0xff0e;
        public const int xMaster_toggle = 0xff0f;
        public const int xAnd = 0xff10;
        public const int X_Or = 0xff11;
        public const int xXOR = 0xff12;
        public const int xNOT = 0xff13;

        // pseudo code
        public const int xMaster_on_list = 0xffe0;
        public const int xMaster_off_list = 0xffe1;
        public const int xMaster_toggle_list = 0xffe2;
        public const int xMaster_others = 0xffee;
        public const int xMaster_end_List = 0xffef;

        /// <summary>
        /// Returns a short label for logging; xTON, xTSHOT, xRTC, xVc, xSeq and xMaster_others have
        /// no case and fall to the default text, as does any non-opcode value.
        /// </summary>
        public static string Get_desc(int xOpcode)
        {
            string ret;
            switch (xOpcode)
            {
                case xAnd:
                    ret = "AND";
                    break;
                case X_Or:
                    ret = "OR";
                    break;
                case xNOT:
                    ret = "NOT";
                    break;
                case xBell:
                    ret = "Push";
                    break;
                case xToggle:
                    ret = "Toggle";
                    break;
                case xTOFF:
                    ret = "TOFF";
                    break;
                case xONS:
                    ret = "ONS";
                    break;
                case xMsg:
                    ret = "Msg";
                    break;
                case xMaster:
                    ret = "Master";
                    break;
                case xMaster_toggle:
                    ret = "Master toggle";
                    break;
                case xLoad:
                    ret = "Load";
                    break;
                case xMov:
                    ret = "Move";
                    break;
                case xSkip:
                    ret = "Skip";
                    break;
                case xXOR:
                    ret = "XOR";
                    break;

                case xRS:
                    ret = "RS";
                    break;


                case xMaster_on_list:
                    ret = "Master on-list";
                    break;

                case xMaster_off_list:
                    ret = "Master off-list";
                    break;

                case xMaster_toggle_list:
                    ret = "Mastre toggle-list";
                    break;

                case xMaster_end_List:
                    ret = "Master end";
                    break;

                case xProgram_start:
                    ret = "Program start";
                    break;
                case xProgram_end:
                    ret = "Program end";
                    break;
                case xConfig_start:
                    ret = "Config start";
                    break;
                case xConfig_end:
                    ret = "Config end";
                    break;
                case xSeq_end:
                    ret = "Seq end";
                    break;
                default:
                    ret = "not yet setup (Get_OpCode_desc)";
                    break;
            }

            return ret;
        }
    }

    /// <summary>
    /// Describes one timer or counter entity; the four VMAddr properties are left null by the
    /// constructor and must be assigned before use.
    /// </summary>
    public class AdvEntity
    {
        public string Name { get; set; }
        public EntityEnum EntityType { get; set; }
        public int EntityNo { get; set; }
        public VMAddr En_bit { get; set; }
        public VMAddr Dn_bit { get; set; }
        public VMAddr Preset { get; set; }
        public VMAddr Count { get; set; }
        public string Remark { get; set; }


        public AdvEntity()
        {
            Name = string.Empty;
            EntityType = EntityEnum.Timer;
            Remark = string.Empty;
        }
        /// <summary>
        /// Reports only EntityNo; with consoleOut set it also prints a heading and the same text.
        /// </summary>
        public string Diag(bool consoleOut = false)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("entity no: " + EntityNo.ToString());

            if (consoleOut)
            {
                Console.WriteLine("Advanced Entity");
                Console.WriteLine(sb.ToString());
            }
            return sb.ToString();
        }
    }
    /// <summary>
    /// Holds a 24-bit identifier that can be read or written as an int, as three big-endian bytes,
    /// or as a high and low word.
    /// </summary>
    public class SID
    {
        int _value;
        public int Value
        {
            get
            {
                return _value;
            }
            set
            {
                // Accepts only 0 to 0xFFFFFF, the range three bytes can hold; anything else throws
                // ArgumentException and leaves the old value.
                if (value > 0xffffff || value < 0)
                {
                    throw new ArgumentException(string.Format("SID | Exception:value {0:##,####,###} is out of range {1} .. {2:##,####,###}", value, 0x00, 0xFFFFFF));
                }

                _value = value;
            }
        }
        /// <summary>
        /// For 0x123456 the getter yields {0x12, 0x34, 0x56}: the first byte is the value divided
        /// by 0x10000, and the casts to byte keep only the low eight bits of each quotient or
        /// remainder.
        /// </summary>
        public byte[] Xarray
        {
            get
            {
                byte[] ret = new byte[3];
                ret[0] = (byte)(_value / 0x10000); // high byte
                int remainder = _value % 0x10000; // middle-low bytes
                // Dividing by 0x100 gives 0x1234 for 0x123456, and the byte cast drops the upper
                // part, leaving the middle byte 0x34.
                ret[1] = (byte)(_value / 0x100);
                ret[2] = (byte)(remainder % 0x100);

                return ret;
            }
            set
            {
                // Rebuilds the value from three bytes, most significant first, so it can never
                // exceed 0xFFFFFF; the array needs at least three elements or indexing throws.
                _value = value[0] * 0x10000 + value[1] * 0x100 + value[2];
            }
        }

        /// <summary>
        /// The upper eight bits as a word, 0x12 for 0x123456; LowWord gives the lower sixteen,
        /// 0x3456.
        /// </summary>
        public int HighWord
        {
            get
            {
                return _value / 0x10000;
            }
        }

        public int LowWord
        {
            get
            {
                return _value % 0x10000;
            }
        }


        public string Diag
        {
            get
            {
                byte[] ary = Xarray;

                // Format item 0 appears twice, so the value prints both in decimal and as six hex
                // digits, followed by the word split and the byte split.
                return string.Format("SID: {0} 0x{0:X6}   |   Word: {1},{2}   0x{1:X4},0x{2:X4}   |   {3},{4},{5}   0x{3:X2},0x{4:X2}, 0x{5:X2}",
                    _value, HighWord, LowWord,
                    ary[0], ary[1], ary[2]);
            }
        }

        public SID()
        {
            _value = 0x0000_0000;
        }

        /// <summary>
        /// Inverse of HighWord/LowWord: (0x12, 0x3456) gives 0x12 * 0x10000 + 0x3456 = 0x123456; it
        /// assigns the field directly rather than through Value.
        /// </summary>
        public void From_doubleWord(int high_word, int low_word)
        {
            _value = high_word * 0x10000 + low_word;
        }
    }

    public class SIDpair
    {
        public int DeviceNo { get; set; }
        public SID SID { get; set; }

        public SIDpair()
        {
            DeviceNo = 0x00;
            SID = new SID() { Value = 0x0000_0000 };
        }
    }


    public class B12_installation
    {
        public int InstallNo { get; set; }
        public List<SIDpair> XsidPair { get; set; }

        public string Desc { get; set; }

        public B12_installation()
        {
            InstallNo = 0;
            XsidPair = new List<SIDpair>();
            Desc = string.Empty;
        }

        /// <summary>
        /// Returns the SID of the first pair whose DeviceNo matches, the stored instance itself
        /// rather than a copy.
        /// </summary>
        public SID Get_SID(int deviceNo)
        {
            SID ret;
            // Without a match the default is bytes FF FF device; for device 3 that is 0xFFFF03,
            // HighWord 0x00FF and LowWord 0xFF03, the same two words FunMsgData.Generate_vCode
            // writes. The byte cast keeps only the low eight bits of deviceNo.
            ret = new SID() { Xarray = new byte[] { 0xff, 0xff, (byte)deviceNo } }; // use broadcast as default

            foreach (SIDpair pair in XsidPair)
            {
                if (pair.DeviceNo == deviceNo)
                {
                    ret = pair.SID;
                    break;
                }
            }

            return ret;
        }
    }



    public class FunMoveData
    {
        public string Word_input { get; set; }
        public string Word_output { get; set; }

        public FunMoveData()
        {
            Word_input = string.Empty;
            Word_output = string.Empty;
        }
    }

    public class FunLoadData
    {
        public string Word_load { get; set; }
        public string Word_output { get; set; }

        public FunLoadData()
        {
            Word_load = "10";
            Word_output = string.Empty;
        }
    }

    public class FunToffData
    {
        public string Timer { get; set; }
        public int Preset { get; set; }
        public string Output { get; set; }
        public int AdvEntity_no { get; set; }

        public FunToffData()
        {
            Timer = string.Empty;
            Preset = 0;
            Output = string.Empty;
            AdvEntity_no = 0;
        }
    }


    /// <summary>
    /// Rows with OptionWord Load or Move and two operands are the editable form; Load_list and
    /// Move_list are derived copies.
    /// </summary>
    public class FunMasterData_word : ClsDataTable
    {
        const string FNAME = "Lib_Devices_B12:FunMasterData_word";

        public enum OptionWord { Load, Move };
        public List<FunLoadData> Load_list { get; set; }
        public List<FunMoveData> Move_list { get; set; }

        public FunMasterData_word()
        {
            Columns.Add(new DataColumn() { DataType = Type.GetType("System.String"), ColumnName = "OptionWord" });
            Columns.Add(new DataColumn() { DataType = Type.GetType("System.String"), ColumnName = "Operand1" });
            Columns.Add(new DataColumn() { DataType = Type.GetType("System.String"), ColumnName = "Operand2" });
            Load_list = new List<FunLoadData>();
            Move_list = new List<FunMoveData>();
        }

        /// <summary>
        /// Rebuilds both lists from scratch in row order, so they reflect edits only after this
        /// call; rows whose OptionWord is neither "Load" nor "Move" are ignored.
        /// </summary>
        public void Update_list()
        {
            Load_list.Clear();
            Move_list.Clear();

            foreach (DataRow row in Rows)
            {
                switch (row["OptionWord"].ToString())
                {
                    case "Load":
                        Load_list.Add(new FunLoadData() { Word_load = row["Operand1"].ToString(), Word_output = row["Operand2"].ToString() });
                        break;
                    case "Move":
                        Move_list.Add(new FunMoveData() { Word_input = row["Operand1"].ToString(), Word_output = row["Operand2"].ToString() });
                        break;
                    default:
                        break;
                }
            }
        }
    }

    public class FunMasterData_bit : ClsDataTable
    {
        const string FNAME = "Lib_Devices_B12:FunMasterData_bit";
        public enum OptionBit { On, Off, Toggle };
        public List<string> On_list { get; private set; }
        public List<string> Off_list { get; private set; }
        public List<string> Toggle_list { get; private set; }
        public FunMasterData_bit()
        {
            Columns.Add(new DataColumn() { DataType = Type.GetType("System.String"), ColumnName = "OptionBit" });
            Columns.Add(new DataColumn() { DataType = Type.GetType("System.String"), ColumnName = "Output_bit" });
            On_list = new List<string>();
            Off_list = new List<string>();
            Toggle_list = new List<string>();
        }

        /// <summary>
        /// Sorts each row's Output_bit into the On, Off or Toggle list by its OptionBit text; the
        /// lists are cleared first, and unmatched options are skipped.
        /// </summary>
        public void Update_list()
        {
            On_list.Clear();
            Off_list.Clear();
            Toggle_list.Clear();

            foreach (DataRow row in Rows)
            {
                switch (row["OptionBit"].ToString())
                {
                    case "On":
                        On_list.Add(row["Output_bit"].ToString());
                        break;
                    case "Off":
                        Off_list.Add(row["Output_bit"].ToString());
                        break;
                    case "Toggle":
                        Toggle_list.Add(row["Output_bit"].ToString());
                        break;
                    default:
                        break;
                }
            }
        }

    }
    /// <summary>
    /// Groups the bit table, the word table and the message list that together make up one master
    /// function's settings.
    /// </summary>
    public class FunMasterData
    {
        public FunMasterData_bit DT_bit { get; set; }
        public FunMasterData_word DT_word { get; set; }
        public List<FunMsgData> List_msg { get; set; }

        public FunMasterData()
        {
            DT_bit = new FunMasterData_bit();
            DT_word = new FunMasterData_word();
            List_msg = new List<FunMsgData>();
        }
    }

    /// <summary>
    /// Columns mirror the FunMsgData properties DeviceNo, VariName, Operand, MsgCmd, Length and
    /// VariDesc, with typed int and string columns.
    /// </summary>
    public class Cls_globalMsg : ClsDataTable
    {
        public string CS_string(DataRow row)
        {
            return Row_csString(row);
        }

        public Cls_globalMsg()
        {
            Columns.Add(new DataColumn() { DataType = Type.GetType("System.Int32"), ColumnName = "DeviceNo" });
            Columns.Add(new DataColumn() { DataType = Type.GetType("System.String"), ColumnName = "VariName" });
            Columns.Add(new DataColumn() { DataType = Type.GetType("System.Int32"), ColumnName = "Operand" });
            Columns.Add(new DataColumn() { DataType = Type.GetType("System.String"), ColumnName = "MsgCmd" });
            Columns.Add(new DataColumn() { DataType = Type.GetType("System.Int32"), ColumnName = "Length" });
            
            Columns.Add(new DataColumn() { DataType = Type.GetType("System.String"), ColumnName = "VariDesc" });
        }
    }

    /// <summary>
    /// Holds one message command aimed at a device variable and knows how to write it as vCode.
    /// </summary>
    public class FunMsgData
    {
        const string FNAME = "Lib_Devices_B12:FunMsgData";
        const string LPAD = "     ";

        public FunEnum FunType { get; private set; }
        public int DeviceNo { get; set; }
        public string VariName { get; set; }
        public int Operand { get; set; }
        public string MsgCmd { get; set; }
        public int Length { get; set; }
        public string VariDesc { get; set; }
        public string Disp
        {
            get
            {
                return string.Format("Msg, No:{0}, {1} [{2}], Cmd:{3}, Length:{4}, Desc:'{5}'",
                    DeviceNo, VariName, Operand, MsgCmd, Length, VariDesc);
            }
        }

        public FunMsgData()
        {
            FunType = FunEnum.msg_fun;
            DeviceNo = 0;
            VariName = string.Empty;
            Operand = 0x00;
            MsgCmd = string.Empty;
            Length = 1;
            VariDesc = string.Empty;
        }

        /// <summary>
        /// Every field is a value type, enum or string, so the memberwise copy can be edited
        /// without affecting the original.
        /// </summary>
        public FunMsgData ObjectCopy()
        {
            return (FunMsgData)MemberwiseClone();
        }

        /// <summary>
        /// Emits words in a fixed order: the xMsg opcode, the input address, two SID words, then a
        /// command, an operand and a count.
        /// </summary>
        public void Generate_vCode(string input_addr, Cls_vCode_handler handler)
        {
            // msg input
            handler.Append_fun(OpCode.xMsg);
            handler.Append_addr(input_addr);

            // SID
            handler.Append_num(0x00ff, "sid high word");
            handler.Append_num(0xff00+DeviceNo, "sid low word");
            //  msg cmd
            int msgCmd = B12_sFun.Get_msgCmd(MsgCmd);
            // Word commands ("03", "10") and unknown tokens map below 99 and are written as
            // command, Operand, Length, so an unknown MsgCmd is written as command 0.
            if (msgCmd < 99)
            {
                handler.Append_num(msgCmd, MsgCmd);
                handler.Append_num(Operand, VariName);
                handler.Append_num(Length, "Length");
            }
            else // logical msg command
            {
                // Bit-type commands are sent as command 0x05 with a count of 1, the mapped code
                // carrying the action and group.
                handler.Append_num(0x0005, "cmd: 0x05");
                string source = string.Format("{0} {1}", MsgCmd, VariName);
                // The code and operand are added into one word: "05-PS" (0x5000) with Operand 2
                // gives 0x5002.
                handler.Append_num((msgCmd + Operand), source);
                handler.Append_num(0x0001, "1");
            }
        }
    }


    /// <summary>
    /// One function block: its function, up to sixteen condition inputs, the R and S inputs for
    /// two-input forms, outputs and the vCode generated for it.
    /// </summary>
    public class FunBlockData
    {

        DataTable dt_funCode;
        public FunEnum Fun { get; set; }
        public string ActionOn { get; set; }
        public string[] Inputs { get; set; }
        public string Input_r { get; set; }
        public string Input_s { get; set; }
        public string Outputs { get; set; }
        public List<Cls_vCode> VCode { get; set; }
        public string Remark { get; set; }
        public string Disp_fun
        {
            get
            {
                return Fun_shortDesc(Fun);
            }
        }
        public string Disp_input
        {
            get
            {
                // RS and the AND, OR and XOR functions show ActionOn, then Input_r and Input_s;
                // every other function shows the grouped Inputs array.
                if (Fun == FunEnum.rs_fun || Fun == FunEnum.xor_fun || Fun == FunEnum.and_fun || Fun == FunEnum.or_fun)
                {
                    return string.Format("{0}:{1} {2}", ActionOn, Input_r, Input_s);

                } else
                {
                    // The sixteen Inputs form four OR groups of four slots; each non-empty group
                    // becomes one item, and the items are joined with " & " and always bracketed.
                    List<string> items = new List<string>();
                    for (int i=0; i < 4; i++)
                    {
                        string new_item = Cond_or(i);
                        if (!string.IsNullOrWhiteSpace(new_item)) items.Add(new_item);
                    }
                    Cond cond = new Cond() { BracketType = Cond.BracketEnum.Always_on, Delimiter = " & " };
                    return ActionOn + cond.ToStr(items);
                }


            }
        }
        public string Disp_output { get; set; }

        /// <summary>
        /// The constructor fills all sixteen Inputs so Cond_or can call Trim on every slot, and
        /// loads the function table used by Fun_shortDesc.
        /// </summary>
        public FunBlockData()
        {
            Fun = FunEnum.none_fun;
            ActionOn = string.Empty;
            Remark = string.Empty;
            Inputs = new string[16];
            for (int i = 0; i < 16; i++) Inputs[i] = string.Empty;
            // A single space trims to empty in Cond_or, so this slot counts as no input.
            Inputs[0x00] = " ";
            Outputs = " ";
            VCode = new List<Cls_vCode>();
            dt_funCode = B12_sFun.DT_funCode();
        }

        /// <summary>
        /// Reports only the Fun value; with consoleOut set it also prints a heading and the same
        /// text.
        /// </summary>
        public string Diag(bool consoleOut = false)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Format("Fun: {0}", Fun.ToString()));
            if (consoleOut)
            {
                Console.WriteLine("FunBlockData.Diag");
                Console.WriteLine(sb.ToString());
            }
            return sb.ToString();
        }

        /// <summary>
        /// Joins the non-blank inputs of group or_num (slots or_num*4 to or_num*4+3) with " | ",
        /// bracketing only when there is more than one; Inputs needs at least sixteen elements, and
        /// a null slot throws.
        /// </summary>
        string Cond_or(int or_num)
        {
            List<string> items = new List<string>();
            for (int i = 0; i < 4; i++)
            {
                string new_item = Inputs[or_num * 0x04 + i].Trim();
                if (!string.IsNullOrWhiteSpace(new_item)) items.Add(new_item);
            }
            Cond cond = new Cond() { BracketType = Cond.BracketEnum.Only_multi_item, Delimiter = " | " };
            return cond.ToStr(items);
        }
        /// <summary>
        /// Looks up the ShortDesc for a function in the table built at construction; functions with
        /// no row, such as seq_fun, return an empty string.
        /// </summary>
        string Fun_shortDesc(FunEnum xfun)
        {
            DataView dv = new DataView(dt_funCode);
            // The filter compares against the enum name stored as text; for none_fun several rows
            // match, and the first, "None", is used.
            dv.RowFilter = "ValueMember = '" + xfun.ToString() + "'";
            if (dv.Count == 0) return string.Empty;
            return dv[0]["ShortDesc"].ToString();
        }

        /// <summary>
        /// Lists the Input and Output display text, then each vCode entry as four hex digits, a tab
        /// and its source text.
        /// </summary>
        public string Diag_vCode()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Input:" + Disp_input);
            sb.AppendLine("Output:" + Disp_output);


            foreach (Cls_vCode one in VCode)
            {
                sb.AppendLine(string.Format("0x{0:X4}\t{1}", one.Vcode, one.Source));
            }
            return sb.ToString();
        }

    }

    /// <summary>
    /// Describes one device variable: its address, whether it is global, the message commands it
    /// accepts and a word limit for messages.
    /// </summary>
    public class VariableData
    {
        public int DeviceNo { get; set; }
        public string Name { get; set; }
        public AddrType AddrType { get; set; }
        public string PhyAddr { get; set; }
        public bool IsGlobal { get; set; }
        public MsgSet MsgSet_available { get; set; }
        public int MaxMsgLength_word { get; set; }
        public string VariDesc { get; set; }
        /// <summary>
        /// Reads the flags as a comma-separated string; it throws if MsgSet_available has been set
        /// to null.
        /// </summary>
        public string MsgSet_csString { get { return MsgSet_available.CS_string; } }


        public string Diag
        {
            get
            {
                // Fields print in the listed order, so MaxMsgLength_word comes before IsGlobal;
                // VariDesc is not set by the constructor and prints as empty while null.
                return string.Format("{0} | {1} | {2} | {3} | {4} | {5} | {6} | {7}",
                DeviceNo,
                Name,
                AddrType,
                PhyAddr,
                MaxMsgLength_word,
                IsGlobal,
                MsgSet_csString,
                VariDesc);
            }
        }

        public VariableData()
        {
            DeviceNo = 0;
            Name = string.Empty;
            AddrType = AddrType.BitAddr;
            PhyAddr = string.Empty;
            IsGlobal = false;
            MsgSet_available = new MsgSet();
            MaxMsgLength_word = 1;
        }

        /// <summary>
        /// The memberwise copy shares the same MsgSet instance with the original; use
        /// MsgSet.ObjectCopy where the copy needs its own flags.
        /// </summary>
        public VariableData ObjectCopy()
        {
            return (VariableData)MemberwiseClone();
        }
    }

    /// <summary>
    /// Seven flags, one per message-command token that B12_sFun.Get_msgCmd recognizes; the derived
    /// properties sort them into word commands (03, 10) and bit commands (the 05 family).
    /// </summary>
    public class MsgSet
    {
        public bool Msg_05_PR { get; set; }
        public bool Msg_05_PS { get; set; }
        public bool Msg_05_M { get; set; }
        public bool Msg_05_R { get; set; }
        public bool Msg_05_F { get; set; }
        public bool Msg_10 { get; set; }
        public bool Msg_03 { get; set; }
        public bool Has_noMsg { get { return !Msg_03 && !Msg_10 && !Msg_05_F && !Msg_05_R && !Msg_05_M && !Msg_05_PR && !Msg_05_PS; } }
        public bool Has_wordMsg { get { return Msg_03 || Msg_10; } }
        public bool Has_bitMsg { get { return Msg_05_F || Msg_05_R || Msg_05_M || Msg_05_PR || Msg_05_PS; } }


        /// <summary>
        /// Joins the set tokens in a fixed order, 05-PR, 05-PS, 05-M, 05-R, 05-F, 03, 10, whatever
        /// order they were set in; with only 05-M and 10 set the result is "05-M,10", and with none
        /// set it is empty.
        /// </summary>
        public string CS_string
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                // The sb.Length test is evaluated before the append, so it tells Append_one
                // whether an earlier token is already present and a comma is needed.
                sb.Append(Append_one(Msg_05_PR, "05-PR", sb.Length != 0));
                sb.Append(Append_one(Msg_05_PS, "05-PS", sb.Length != 0));
                sb.Append(Append_one(Msg_05_M, "05-M", sb.Length != 0));
                sb.Append(Append_one(Msg_05_R, "05-R", sb.Length != 0));
                sb.Append(Append_one(Msg_05_F, "05-F", sb.Length != 0));
                sb.Append(Append_one(Msg_03, "03", sb.Length != 0));
                sb.Append(Append_one(Msg_10, "10", sb.Length != 0));
                return sb.ToString();
            }
            // Clears all flags first, so tokens missing from the new string end up false, not left
            // over.
            set
            {
                // reset
                Msg_05_PR = false;
                Msg_05_PS = false;
                Msg_05_M = false;
                Msg_05_R = false;
                Msg_05_F = false;
                Msg_10 = false;
                Msg_03 = false;

                // Splitting is left to ClsArgument; tokens that match no command are ignored, and
                // repeats just set the same flag again.
                foreach (string x in new ClsArgument(value))
                {
                    if (x == "05-PR")
                    {
                        Msg_05_PR = true;
                    }
                    else if (x == "05-PS")
                    {
                        Msg_05_PS = true;
                    }
                    else if (x == "05-M")
                    {
                        Msg_05_M = true;
                    }
                    else if (x == "05-R")
                    {
                        Msg_05_R = true;
                    }
                    else if (x == "05-F")
                    {
                        Msg_05_F = true;
                    }
                    else if (x == "10")
                    {
                        Msg_10 = true;
                    }
                    else if (x == "03")
                    {
                        Msg_03 = true;
                    }
                    else { } // do nothing

                }
            }
        }

        public MsgSet()
        {
            Msg_03 = false;
            Msg_10 = false;
            Msg_05_PS = false;
            Msg_05_PR = false;
            Msg_05_M = false;
            Msg_05_R = false;
            Msg_05_F = false;
        }

        /// <summary>
        /// The flags start false by default, and the CS_string setter also clears them before
        /// setting the listed ones.
        /// </summary>
        public MsgSet(string cs_string)
        {
            CS_string = cs_string;
        }



        /// <summary>
        /// Returns the token, the token with a leading comma, or empty when the flag is off, so no
        /// empty entries or stray commas reach the list.
        /// </summary>
        string Append_one(bool available, string str, bool hasElement)
        {
            if (!available) return string.Empty;
            if (hasElement) return "," + str;
            return str;
        }

        /// <summary>
        /// All members are bools, so the memberwise copy is fully independent of the original.
        /// </summary>
        public MsgSet ObjectCopy()
        {
            return (MsgSet)MemberwiseClone();
        }
    }

}
