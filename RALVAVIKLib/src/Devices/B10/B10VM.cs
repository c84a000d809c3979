/*
 * Builds and reads the address tables for a set of bus modules. AddrMap fills a DataTable in which
 * each row pairs a virtual address name with a physical address name and a numeric operand.
 * VirAddr and PhyAddr look a name up in such a table, strip an optional edge or NOT prefix and add
 * it to the operand as a flag bit. AddrMap's constructor must add devices (sorted by bus number),
 * then timers, user memory and system memory in that order, because running counters hand out the
 * virtual names. B10_Maddr turns physical names into a register, bit position and bit count, using
 * the same bit positions that AddrMap writes into operands.
 */
using System;
using System.Data;

namespace RALVAVIK.Lib.Devices.B10
{
  /// <summary>
  /// Holds only static helpers and nested types, so nothing here keeps state between calls except
  /// the public static fields.
  /// </summary>
  public class B10VM
  {

    /// <summary>
    /// Maps each FunType member to a display label.
    /// </summary>
    public static string FunTypeDesc(FunType a)
    {
      switch (a)
      {
        case FunType.none_fun:
          return "None";
        case FunType.toggle_fun:
          return "Toggle";
        case FunType.push_fun:
          return "Push";
        case FunType.toff_fun:
          return "Timed-OFF";
        case FunType.rtc_fun:
          return "Real-time clock";
        case FunType.master_fun:
          return "Master";
        case FunType.master_toggle_fun:
          return "Toggle-Master";
        case FunType.and_fun:
          return "AND";
        case FunType.or_fun:
          return "OR";
        case FunType.xor_fun:
          return "XOR";
        case FunType.not_fun:
          return "NOT";
        case FunType.ons_fun:
          return "ONS";

        // Reached only by integers cast to FunType that match no declared member.
        default:
          return "unknown";

      }
    }

    /// <summary>
    /// Matches the name case-insensitively against "R0.0" through "R0.31" and returns 0x3000 plus
    /// the bit number, or null for any other text.
    /// </summary>
    public static int? Fun5Addr(string addr)
    {
      int? x = null;

      // An empty name returns null without entering the loop.
      if (addr.Length == 0) return x;

      // Tries all 32 candidates in turn, so "r0.5" matches at i = 5 and returns 0x3005, while
      // "R0.32" or "R1.0" fall through to null.
      for (int i = 0; i < 32; i++)
      {
        string r = String.Format("R0.{0}", i);
        if (r.ToLower() == addr.ToLower())
          return 0x3000 + i;
      }

      return x;


    }

    /// <summary>
    /// A public static field that is not readonly, so a change made by any caller applies to the
    /// whole process.
    /// </summary>
    public static int Max_programSize = 1024;

    /// <summary>
    /// Checks the fields set by the base decoder, then works out the holding register and the bit
    /// offset inside it. A failed check returns early and leaves Valid false, and the register
    /// fields stay unset.
    /// </summary>
    public class B10_Maddr : Lib.Comm.Modbus.MAddrDecoder
    {
      public B10_Maddr(string mAddr) : base(mAddr)
      {
        // The order matters: Check_Bit relies on AddrNumber already being parsed, and each check
        // stops the constructor as soon as one fails.
        if (Check_AddNum() != 0) return;
        if (Check_AddRange() != 0) return;
        if (Check_Bit() != 0) return;

        // Each address number takes two consecutive registers. Output addresses start at register
        // 0 and input addresses at register 16.
        switch (XAddrType)
        {
          case "R":
            XRegType = Lib.Comm.Modbus.RegType.hReg;
            // For AddrNumber 3 with bit token "HB", Check_Bit gives bit 16, so the register is
            // 3*2+16 = 22; the block below moves it to register 23, bit 0.
            StartingRegister = (AddrNumber * 2) + 16;
            if (IsBitAddr)
            {
              // A 32-bit address spans two 16-bit registers, so bits 16 to 31 belong to the second
              // register and are renumbered from 0.
              if (BitPosition > 15)
              {
                StartingRegister += 1;
                BitPosition -= 16;
              }
            }
            Set_Mask();
            break;

          case "Q":
            XRegType = Lib.Comm.Modbus.RegType.hReg;
            // For AddrNumber 3 with token "HEN" (bit 31), the register starts at 6, moves to 7,
            // and the bit becomes 15.
            StartingRegister = (AddrNumber * 2);
            if (IsBitAddr)
            {
              if (BitPosition > 15)
              {
                StartingRegister += 1;
                BitPosition -= 16;
              }
            }
            Set_Mask();
            break;


          // Any address type other than "R" or "Q" is rejected without setting a register.
          default:
            Valid = false;
            break;
        }
      }

      /// <summary>
      /// Returns 0 when XAddr parses as an integer no greater than 31. Text that is not numeric
      /// makes Convert throw, which is caught and turned into -1 with Valid false.
      /// </summary>
      private int Check_AddNum()
      {
        int result = 0;
        try
        {
          AddrNumber = Convert.ToInt32(XAddr);

          if (AddrNumber > 31)
          {
            Valid = false;
            result = -1;
          }
        }
        catch
        {
          Valid = false;
          result = -1;
        }

        return result;
      }

      /// <summary>
      /// Any text in XAddrRange invalidates the address, so a range is accepted only in the bit
      /// part.
      /// </summary>
      private int Check_AddRange()
      {
        if (XAddrRange.Length != 0)
        {
          Valid = false;
          return -1;
        }
        else return 0;
      }

      /// <summary>
      /// Turns the bit part into BitPosition and NoOfBit. The named tokens use the same bit
      /// positions that AddrMap writes into RM2D operands: LB 0, HB 16, LEN/LDN 15 and HEN/HDN 31.
      /// </summary>
      private int Check_Bit()
      {
        int result = 0;

        try
        {
          // With no bit part, the switch is skipped and only the 32-bit bound below is checked
          // against whatever BitPosition and NoOfBit already hold.
          IsBitAddr = XBitAddr.Length != 0;

          if (IsBitAddr)
          {
            switch (XBitAddr)
            {
              case "LB":
                BitPosition = 0;
                NoOfBit = 8;
                break;
              case "HB":
                BitPosition = 16;
                NoOfBit = 8;
                break;
              // LEN and LDN give the same position, and so do HEN and HDN; only the address type
              // ("Q" or "R") tells them apart.
              case "LEN":
                BitPosition = 15;
                NoOfBit = 1;
                break;
              case "HEN":
                BitPosition = 31;
                NoOfBit = 1;
                break;
              case "LDN":
                BitPosition = 15;
                NoOfBit = 1;
                break;
              case "HDN":
                BitPosition = 31;
                NoOfBit = 1;
                break;
              // A numeric bit with no range selects one bit, and a range gives the bit count. Text
              // that is not numeric throws and is caught below.
              default:
                BitPosition = Convert.ToInt32(XBitAddr);
                if (XBitRange.Length == 0)
                  NoOfBit = 1;
                else
                  NoOfBit = Convert.ToInt32(XBitRange);
                break;
            }
          }

          // The selected bits must fit in 32: bit 30 with a range of 4 gives 34 and is rejected,
          // while bit 28 with 4 gives exactly 32 and passes.
          if ((BitPosition + NoOfBit) > 32)
          {
            Valid = false;
            return -1;
          }

        }
        catch
        {
          Valid = false;
          result = -1;
        }


        return result;
      }

    }
    /// <summary>
    /// Maps a control byte address to its matching status byte, enable bit and done bit addresses.
    /// </summary>
    public class B10_RM2D_addr
    {
      public bool Valid { get; set; }

      public string StatusAddr { get; set; }
      public string EnbitAddr { get; set; }
      public string DnBitAddr { get; set; }

      public B10_RM2D_addr(string ctrlAddr)
      {
        Valid = true;
        // The match is exact and case-sensitive. Only "Q3.HB" and "Q3.LB" succeed; any other input
        // leaves all three address strings null and Valid false.
        switch (ctrlAddr)
        {
          case "Q3.HB":
            StatusAddr = "R3.HB";
            EnbitAddr = "Q3.HEN";
            DnBitAddr = "R3.HDN";
            break;

          case "Q3.LB":
            StatusAddr = "R3.LB";
            EnbitAddr = "Q3.LEN";
            DnBitAddr = "R3.LDN";
            break;
          default:
            Valid = false;
            break;

        }
      }
    }

    /// <summary>
    /// A set of code values kept as public static fields. Because they are not readonly, any code
    /// can reassign them for the whole process.
    /// </summary>
    public class OpCode
    {
      public OpCode()
      {
      }

      /// <summary>
      /// Start, config and end sit in the 0xfff0–0xffff block, along with xSkip and xMaster_toggle;
      /// the function codes sit in 0xff01–0xff13.
      /// </summary>
      public static int xProgram_start = 0xfff0;
      public static int xConfig_start = 0xfff1;
      public static int xProgram_end = 0xffff;

      public static int xSkip = 0xfff7;
      public static int xToggle = 0xff01;
      public static int xBell = 0xff02;
      public static int xTOFF = 0xff03;
      public static int xTON = 0xff04;
      public static int xTSHOT = 0xff05;
      public static int xRTC = 0xff06;
      public static int xMaster = 0xff07;
      public static int xONS = 0xff08;
      public static int xAnd = 0xff10;
      public static int X_Or = 0xff11;
      public static int xXOR = 0xff12;
      public static int xNOT = 0xff13;

      /// <summary>
      /// The master list and address codes take 0xffE0–0xffE4, with the list end at 0xffef.
      /// </summary>
      public static int xMaster_on_list = 0xffE0;
      public static int xMaster_off_list = 0xffE1;
      public static int xMaster_toggle_list = 0xffE2;
      public static int xMaster_Byte_addr = 0xffE3;
      public static int xMaster_Word_addr = 0xffE4;
      public static int xMaster_end_List = 0xffef;
      public static int xMaster_toggle = 0xfff8;
    }

    /// <summary>
    /// Packs hour and minute into one integer as hour*256 + minute, with the hour in the high byte
    /// and the minute in the low byte.
    /// </summary>
    public class B10_Time
    {
      private readonly int _time;

      public int Hour
      {
        // For a packed value of 2590 (0x0A1E), Hour is 2590/256 = 10 and Minute is 2590%256 = 30.
        get { return _time / 256; }
      }

      public int Minute
      {
        get { return _time % 256; }
      }

      public string Display
      {
        // D2 pads each part to at least two digits, so the example above shows "10:30" and 5:07
        // shows "05:07".
        get { return String.Format("{0:D2}", Hour) + ":" + String.Format("{0:D2}", Minute); }
      }

      public B10_Time(int xTime)
      {
        _time = xTime;
      }

      /// <summary>
      /// No range is checked: B10_Time(1, 300) packs 556, which reads back as hour 2, minute 44.
      /// </summary>
      public B10_Time(int xHour, int xMin)
      {
        _time = xHour * 256 + xMin;
      }
    }

    /// <summary>
    /// Resolves a virtual address name, with an optional prefix, to its operand in an
    /// AddrMap-shaped table. The prefixes are "\" for falling edge, "/" for rising edge and "-" for
    /// NOT.
    /// </summary>
    public class VirAddr
    {
      private bool _valid = false;
      public bool Valid { get { return _valid; } }

      private ModifierType _modifier;
      private string _addr;
      private readonly DataTable _addrMap;
      private string _addr_full;
      private int _operand = 0;

      public string ToStr { get { return _addr; } }
      public string VirAddr_full { get { return _addr_full; } }
      public int Operand { get { return _operand; } }

      public VirAddr(DataTable xAddrMap, string xVirAddr_full)
      {
        _addrMap = xAddrMap;
        Decode(xVirAddr_full);
      }

      private void Decode(string xVirtualAddr_full)
      {
        _addr_full = xVirtualAddr_full;

        // An empty string makes Substring(0, 1) throw ArgumentOutOfRangeException before any
        // lookup.
        switch (_addr_full.Substring(0, 1))
        {
          case @"\":
            _modifier = ModifierType.xFallingEgde;
            break;
          case @"/":
            _modifier = ModifierType.xRisingEdge;
            break;
          case @"-":
            _modifier = ModifierType.xNot;
            break;
          default:
            _modifier = ModifierType.xNothing;
            break;
        }

        // With a prefix, the first character is dropped, so "/Q3" is looked up as "Q3".
        if (_modifier == ModifierType.xNothing) _addr = _addr_full;
        else _addr = _addr_full.Substring(1, _addr_full.Length - 1);

        // Single quotes are doubled so that a name containing a quote stays one string literal in
        // the RowFilter expression.
        var dv = new DataView(_addrMap) { RowFilter = "virAddr = '" + _addr.Replace("'", "''") + "'" };
        _valid = dv.Count > 0;
        // An unknown name throws, so the constructor never finishes for it; the first matching
        // row's operand is used.
        if (!_valid) throw new Exception("address not valid");

        int xOperand = Convert.ToInt32(dv[0]["operand"]);

        // The flag bit is added to the table operand. A row with operand 0x103 read as "/Q1" gives
        // 0x183, as "\Q1" gives 0x143 and as "-Q1" gives 0x123.
        switch (_modifier)
        {
          case ModifierType.xRisingEdge:
            xOperand += 0x80;
            break;
          case ModifierType.xFallingEgde:
            xOperand += 0x40;
            break;
          case ModifierType.xNot:
            xOperand += 0x20;
            break;
        }

        _operand = xOperand;
      }

    }

    /// <summary>
    /// Like VirAddr but keyed on the physical name. It also swaps or adds flag bits according to
    /// the row's logic type.
    /// </summary>
    public class PhyAddr
    {
      private bool _valid = false;
      public bool Valid { get { return _valid; } }
      private ModifierType _modifier;
      private string _addr;
      private readonly DataTable _addrMap;
      private string _addr_full;
      private int _operand = 0;

      public string ToStr { get { return _addr; } }
      public string PhyAddr_full { get { return _addr_full; } }
      public ModifierType Modifier { get { return _modifier; } }
      public int Operand { get { return _operand; } }

      public PhyAddr(DataTable xAddrMap, string xPhyAddr_full)
      {
        // An empty string skips decoding entirely: Valid stays false, Operand stays 0 and no table
        // is kept.
        if (xPhyAddr_full.Length == 0)
          _valid = false;
        else
        {
          _addrMap = xAddrMap;
          Decode(xPhyAddr_full.Trim());
        }
      }

      private void Decode(string xPhyAddr_full)
      {
        // Reached when the input was only whitespace, which Trim leaves empty; the object then
        // stays invalid with operand 0.
        if (xPhyAddr_full.Length == 0)
        {
          _operand = 0;
          return;
        }

        _addr_full = xPhyAddr_full;

        switch (_addr_full.Substring(0, 1))
        {
          case @"\":
            _modifier = ModifierType.xFallingEgde;
            break;
          case @"/":
            _modifier = ModifierType.xRisingEdge;
            break;
          case @"-":
            _modifier = ModifierType.xNot;
            break;
          default:
            _modifier = ModifierType.xNothing;
            break;
        }

        if (_modifier == ModifierType.xNothing) _addr = _addr_full;
        else _addr = _addr_full.Substring(1, _addr_full.Length - 1);

        // Looks up the phyAddr column. If several rows share a physical name, the first row in the
        // view supplies the operand and logic type.
        var dv = new DataView(_addrMap) { RowFilter = "phyAddr = '" + _addr.Replace("'", "''") + "'" };

        _valid = dv.Count > 0;
        if (!_valid)
        {
          throw new Exception(@"invalid address <" + xPhyAddr_full + ">");
        }
        int xOperand = Convert.ToInt32(dv[0]["operand"]);

        // Enum.Parse throws if the stored text is not a LogicType member name. Every row that
        // AddrMap's own methods add carries positiveLogic.
        var a = (LogicType)Enum.Parse(typeof(LogicType), dv[0]["logicType"].ToString());

        // With positive logic, the flags match VirAddr: rising 0x80, falling 0x40, NOT 0x20.
        if (a == LogicType.positiveLogic)
        {
          switch (_modifier)
          {
            case ModifierType.xRisingEdge:
              xOperand += 0x80;
              break;
            case ModifierType.xFallingEgde:
              xOperand += 0x40;
              break;
            case ModifierType.xNot:
              xOperand += 0x20;
              break;
          }
        }
        else
        {
          // With negative logic, the edge flags are swapped, and NOT is applied to a plain name
          // but not to a "-" name. So operand 0x2005 read plainly gives 0x2025, while "-" leaves
          // it at 0x2005.
          switch (_modifier)
          {
            case ModifierType.xRisingEdge:
              xOperand += 0x40;
              break;
            case ModifierType.xFallingEgde:
              xOperand += 0x80;
              break;
            case ModifierType.xNot:
              break;
            default:
              xOperand += 0x20;
              break;
          }
        }


        _operand = xOperand;
      }

      /// <summary>
      /// Reports whether a name refers to a multi-bit value and gives its width through the ref
      /// argument. The match is case-insensitive and looks for the suffix anywhere in the string.
      /// </summary>
      public static bool IsAnalogueAddr(string xAddr, ref int xNoOfBit)
      {
        bool xResult = false;
        xNoOfBit = 0;

        string a = xAddr.ToUpper();

        // Byte halves are 8 bits wide and timer preset or count values are 14. Names such as
        // "Q5.1B" contain none of these tokens, so they return false with width 0.
        if (a.Contains(".LB") || a.Contains(".HB"))
        {
          xNoOfBit = 8;
          xResult = true;
        }
        else if (a.Contains(".PRE") || a.Contains(".CNT"))
        {
          xNoOfBit = 14;
          xResult = true;
        }

        return xResult;
      }

      /// <summary>
      /// Like IsAnalogueAddr, but only for names starting with Q and only for the byte tokens;
      /// "q3.hb" gives true with width 8, and "R3.HB" gives false.
      /// </summary>
      public static bool IsDimmer_output_LevelAddr(string xAddr, ref int xNoOfBit)
      {
        bool xResult = false;
        xNoOfBit = 0;

        string a = xAddr.ToUpper();

        // An empty string makes Substring throw before any check.
        if (a.Substring(0, 1) == "Q")
        {
          if (a.Contains(".LB") || a.Contains(".HB"))
          {
            xNoOfBit = 8;
            xResult = true;
          }
        }

        return xResult;
      }

      /// <summary>
      /// Convenience overload for callers that need only the yes/no answer.
      /// </summary>
      public static bool IsDimmer_output_LevelAddr(string xAddr)
      {
        int xNoOfBit = 0;
        return IsDimmer_output_LevelAddr(xAddr, ref xNoOfBit);
      }

      /// <summary>
      /// Treats every non-blank name as a single bit unless it starts with N or contains a
      /// multi-bit token.
      /// </summary>
      public static bool IsBitAddress(string xAddr)
      {
        if (xAddr.Trim().Length == 0) return false;
        string a = xAddr.ToUpper();

        string t = a.Substring(0, 1);

        // Every N-area name counts as not a bit, including the "N16.x" to "N31.x" names that
        // FunBlock_storage.Get_addr returns.
        if (t == "N") return false;


        if (a.Contains(".LB") || a.Contains(".HB") || a.Contains(".PRE") || a.Contains(".CNT")) return false;

        // Any other non-blank text returns true, whether or not it exists in an address table.
        return true;
      }

    }

    /// <summary>
    /// A DataTable whose rows list every addressable point: device type or area, bus number,
    /// virtual name, physical name, operand and logic type. All rows are built in the constructor.
    /// </summary>
    public class AddrMap : DataTable
    {
      public string DiagAddrMap
      {
        get
        {
          // One line per row, with the operand shown as four lowercase hex digits; for example,
          // operand 783 shows as "030f".
          var r = new System.Text.StringBuilder();

          for (int i = 0; i <= (Rows.Count - 1); i++)

            r.AppendLine((Rows[i]["deviceTYpe"]) + @" : <" + Rows[i]["modbusNo"] + "> : <" + Rows[i]["virAddr"] + "> : <" +
                         Rows[i]["phyAddr"] + "> : <" + string.Format("{0:x4}", Convert.ToInt32(Rows[i]["operand"])) + "> : <" + Rows[i]["logicType"] + ">");
          return r.ToString();
        }
      }

      /// <summary>
      /// Writes a tab-separated header and one line per row. A relative file name resolves against
      /// the current directory, and an existing file is overwritten.
      /// </summary>
      public void Dump_AddMap(string sFilename = "diagAddMap.txt")
      {
        using (System.IO.StreamWriter f = new System.IO.StreamWriter(sFilename))
        {
          f.Write("Device");
          f.Write("\t\tModbus");
          f.Write("\tVirAddr");
          f.Write("\tPhyAddr");
          f.Write("\t\tOperand");
          f.WriteLine("\t\tlogic type");

          for (int i = 0; i < (Rows.Count); i++)
            f.WriteLine((Rows[i]["deviceTYpe"]) + "\t\t" + Rows[i]["modbusNo"] + "\t\t" + Rows[i]["virAddr"] + "\t\t" +
                        Rows[i]["phyAddr"] + "\t\t" + string.Format("{0:x4}", Convert.ToInt32(Rows[i]["operand"].ToString())) + "\t\t" + Rows[i]["logicType"]);
          f.Close();
        }
      }

      /// <summary>
      /// Running counters for the next free virtual number in each area. They are shared by every
      /// device added, so the names continue across modules instead of restarting.
      /// </summary>
      private int _nextInput = 0;
      private int _nextOutput = 0;

      private int _nextInput_Byte = 0;
      private int _nextOutput_Byte = 0;

      private int _next_User_M = 0;
      private int _next_system_N = 0;
      private int _next_timer = 0;

      /// <summary>
      /// Returns how many virtual names an area has handed out so far, or 0 for an area with no
      /// counter.
      /// </summary>
      private int Length(AreaType xArea)
      {
        switch (xArea)
        {
          case AreaType.InputArea: return _nextInput;
          case AreaType.InputByteArea: return _nextInput_Byte;
          case AreaType.OutputArea: return _nextOutput;
          case AreaType.OutputByteArea: return _nextOutput_Byte;
          case AreaType.UserArea: return _next_User_M;
          case AreaType.SystemArea: return _next_system_N;
          case AreaType.TimerArea: return _next_timer;
        }
        return 0;
      }

      /// <summary>
      /// Memory sizes are given in 32-bit words and capped at 32 each. A non-empty dump file name
      /// writes the finished table to disk.
      /// </summary>
      public AddrMap(DataTable xdt_modules, int xUserMemory_words = 32, int xSystemMemory_words = 32, string xDumpFile = "")
      {
        Columns.Add("deviceType");
        Columns.Add("modbusNo");
        Columns.Add("virAddr");
        Columns.Add("phyAddr");
        Columns.Add("operand");
        Columns.Add("logicTYpe");

        // Modules are processed in modbusNo order, so virtual numbers rise with the bus number
        // rather than with the order the rows were given.
        var dv = new DataView(xdt_modules) { Sort = "modbusNo" };

        if (dv.Count > 0)
        {
          for (int i = 0; i <= (dv.Count - 1); i++)
          {
            int modbusDeviceNo = Convert.ToInt32(dv[i]["modbusNo"]);

            // Enum.Parse throws on a deviceType text that is not a DeviceType member name, which
            // aborts the whole build.
            var deviceType = (DeviceType)Enum.Parse(typeof(DeviceType), dv[i]["deviceType"].ToString());

            AddDevice(modbusDeviceNo, deviceType);


          }
        }

        // These run after the devices, so their counters are independent, but the rows follow all
        // device rows in the table.
        AddTimer();
        AddUserMemoary(xUserMemory_words);
        AddSystemMemoary(xSystemMemory_words);
        // The dump runs last so that it contains the timer and memory rows too.
        if (xDumpFile.Trim().Length != 0) Dump_AddMap(xDumpFile);
      }

      /// <summary>
      /// Adds the rows for one module. Output operands are busNo*0x100 + bit, input operands add
      /// 0x2000, and any type not listed here (such as None) adds no rows.
      /// </summary>
      private void AddDevice(int modbusDeviceNo, DeviceType dev)
      {

        switch (dev)
        {
          // Base units always use bus number 0 and the fixed names "R0.0" to "R0.31". A second
          // such unit adds 32 more virtual names that point to the same physical names and
          // operands.
          case DeviceType.DL_B10A:

            for (int i = 0; i <= 31; i++)
              Rows.Add(new object[] { dev, 0, "R" + (_nextInput + i), "R0." + i, 0x2000 + i, LogicType.positiveLogic });
            _nextInput += 32;
            break;

          case DeviceType.DL_B12C:

            for (int i = 0; i <= 31; i++)
              Rows.Add(new object[] { dev, 0, "R" + (_nextInput + i), "R0." + i, 0x2000 + i, LogicType.positiveLogic });
            _nextInput += 32;
            break;


          case DeviceType.DL_B10_ROC8:

            // For bus number 3 with _nextOutput 0, this adds Q0–Q7 mapped to "Q3.0"–"Q3.7" with
            // operands 0x300–0x307.
            for (int i = 0; i <= 7; i++)
              Rows.Add(new object[] { dev, modbusDeviceNo, "Q" + (_nextOutput + i), "Q" + modbusDeviceNo + "." + i, (modbusDeviceNo * 0x100) + i, LogicType.positiveLogic });
            _nextOutput += 8;
            break;

          case DeviceType.DL_B12_ROC8:

            for (int i = 0; i <= 7; i++)
              Rows.Add(new object[] { dev, modbusDeviceNo, "Q" + (_nextOutput + i), "Q" + modbusDeviceNo + "." + i, (modbusDeviceNo * 0x100) + i, LogicType.positiveLogic });
            _nextOutput += 8;
            break;

          // Two channels, each half of a 32-bit word: enable bits at 15 and 31, level bytes at bit
          // 0 and bit 16, and the same layout mirrored on the input side.
          case DeviceType.DL_B10_RM2D:

            // For bus number 3, the enable rows get operands 3*256+15 = 0x30F and 0x31F, and the
            // done rows below get 0x230F and 0x231F.
            Rows.Add(new object[] { dev, modbusDeviceNo, "Q" + _nextOutput, "Q" + modbusDeviceNo + ".LEN", modbusDeviceNo * 0x100 + 15, LogicType.positiveLogic });
            Rows.Add(new object[] { dev, modbusDeviceNo, "Q" + (_nextOutput + 1), "Q" + modbusDeviceNo + ".HEN", modbusDeviceNo * 0x100 + 31, LogicType.positiveLogic });
            _nextOutput += 2;

            Rows.Add(new object[] { dev, modbusDeviceNo, "QB" + _nextOutput_Byte, "Q" + modbusDeviceNo + ".LB", modbusDeviceNo * 0x100 + 0, LogicType.positiveLogic });
            Rows.Add(new object[] { dev, modbusDeviceNo, "QB" + (_nextOutput_Byte + 1), "Q" + modbusDeviceNo + ".HB", modbusDeviceNo * 0x100 + 16, LogicType.positiveLogic });
            _nextOutput_Byte += 2;


            // Done bits and status bytes use the input offset 0x2000 and advance the input
            // counters, not the output ones.
            Rows.Add(new object[] { dev, modbusDeviceNo, "R" + _nextInput, "R" + modbusDeviceNo + ".LDN", 0x2000 + modbusDeviceNo * 0x100 + 15, LogicType.positiveLogic });
            Rows.Add(new object[] { dev, modbusDeviceNo, "R" + (_nextInput + 1), "R" + modbusDeviceNo + ".HDN", 0x2000 + modbusDeviceNo * 0x100 + 31, LogicType.positiveLogic });
            _nextInput += 2;

            Rows.Add(new object[] { dev, modbusDeviceNo, "RB" + _nextInput_Byte, "R" + modbusDeviceNo + ".LB", 0x2000 + modbusDeviceNo * 0x100, LogicType.positiveLogic });
            Rows.Add(new object[] { dev, modbusDeviceNo, "RB" + (_nextInput_Byte + 1), "R" + modbusDeviceNo + ".HB", 0x2000 + modbusDeviceNo * 0x100 + 16, LogicType.positiveLogic });
            _nextInput_Byte += 2;
            break;

          case DeviceType.DL_B12_RM2D:

            Rows.Add(new object[] { dev, modbusDeviceNo, "Q" + _nextOutput, "Q" + modbusDeviceNo + ".LEN", modbusDeviceNo * 0x100 + 15, LogicType.positiveLogic });
            Rows.Add(new object[] { dev, modbusDeviceNo, "Q" + (_nextOutput + 1), "Q" + modbusDeviceNo + ".HEN", modbusDeviceNo * 0x100 + 31, LogicType.positiveLogic });
            _nextOutput += 2;

            Rows.Add(new object[] { dev, modbusDeviceNo, "QB" + _nextOutput_Byte, "Q" + modbusDeviceNo + ".LB", modbusDeviceNo * 0x100 + 0, LogicType.positiveLogic });
            Rows.Add(new object[] { dev, modbusDeviceNo, "QB" + (_nextOutput_Byte + 1), "Q" + modbusDeviceNo + ".HB", modbusDeviceNo * 0x100 + 16, LogicType.positiveLogic });
            _nextOutput_Byte += 2;


            Rows.Add(new object[] { dev, modbusDeviceNo, "R" + _nextInput, "R" + modbusDeviceNo + ".LDN", 0x2000 + modbusDeviceNo * 0x100 + 15, LogicType.positiveLogic });
            Rows.Add(new object[] { dev, modbusDeviceNo, "R" + (_nextInput + 1), "R" + modbusDeviceNo + ".HDN", 0x2000 + modbusDeviceNo * 0x100 + 31, LogicType.positiveLogic });
            _nextInput += 2;

            Rows.Add(new object[] { dev, modbusDeviceNo, "RB" + _nextInput_Byte, "R" + modbusDeviceNo + ".LB", 0x2000 + modbusDeviceNo * 0x100, LogicType.positiveLogic });
            Rows.Add(new object[] { dev, modbusDeviceNo, "RB" + (_nextInput_Byte + 1), "R" + modbusDeviceNo + ".HB", 0x2000 + modbusDeviceNo * 0x100 + 16, LogicType.positiveLogic });
            _nextInput_Byte += 2;
            break;

          // Uses 8-bit slots instead of 16-bit halves: levels at bits 0 and 8, with enable and
          // done flags at bits 7 and 15.
          case DeviceType.DL_B10_RM5D:

            Rows.Add(new object[] { dev, modbusDeviceNo, "Q" + _nextOutput, "Q" + modbusDeviceNo + ".1EN", modbusDeviceNo * 0x100 + 7, LogicType.positiveLogic });
            Rows.Add(new object[] { dev, modbusDeviceNo, "Q" + (_nextOutput + 1), "Q" + modbusDeviceNo + ".2EN", modbusDeviceNo * 0x100 + 15, LogicType.positiveLogic });
            _nextOutput += 2;

            Rows.Add(new object[] { dev, modbusDeviceNo, "QB" + _nextOutput_Byte, "Q" + modbusDeviceNo + ".1B", modbusDeviceNo * 0x100 + 0, LogicType.positiveLogic });
            Rows.Add(new object[] { dev, modbusDeviceNo, "QB" + (_nextOutput_Byte + 1), "Q" + modbusDeviceNo + ".2B", modbusDeviceNo * 0x100 + 8, LogicType.positiveLogic });
            _nextOutput_Byte += 2;

            Rows.Add(new object[] { dev, modbusDeviceNo, "R" + _nextInput, "R" + modbusDeviceNo + ".1DN", 0x2000 + modbusDeviceNo * 0x100 + 7, LogicType.positiveLogic });
            Rows.Add(new object[] { dev, modbusDeviceNo, "R" + (_nextInput + 1), "R" + modbusDeviceNo + ".2DN", 0x2000 + modbusDeviceNo * 0x100 + 15, LogicType.positiveLogic });
            _nextInput += 2;

            Rows.Add(new object[] { dev, modbusDeviceNo, "RB" + _nextInput_Byte, "R" + modbusDeviceNo + ".1B", 0x2000 + modbusDeviceNo * 0x100, LogicType.positiveLogic });
            Rows.Add(new object[] { dev, modbusDeviceNo, "RB" + (_nextInput_Byte + 1), "R" + modbusDeviceNo + ".2B", 0x2000 + modbusDeviceNo * 0x100 + 8, LogicType.positiveLogic });
            _nextInput_Byte += 2;
            break;

          case DeviceType.DL_B12_RM5D:

            Rows.Add(new object[] { dev, modbusDeviceNo, "Q" + _nextOutput, "Q" + modbusDeviceNo + ".1EN", modbusDeviceNo * 0x100 + 7, LogicType.positiveLogic });
            Rows.Add(new object[] { dev, modbusDeviceNo, "Q" + (_nextOutput + 1), "Q" + modbusDeviceNo + ".2EN", modbusDeviceNo * 0x100 + 15, LogicType.positiveLogic });
            _nextOutput += 2;

            Rows.Add(new object[] { dev, modbusDeviceNo, "QB" + _nextOutput_Byte, "Q" + modbusDeviceNo + ".1B", modbusDeviceNo * 0x100 + 0, LogicType.positiveLogic });
            Rows.Add(new object[] { dev, modbusDeviceNo, "QB" + (_nextOutput_Byte + 1), "Q" + modbusDeviceNo + ".2B", modbusDeviceNo * 0x100 + 8, LogicType.positiveLogic });
            _nextOutput_Byte += 2;

            Rows.Add(new object[] { dev, modbusDeviceNo, "R" + _nextInput, "R" + modbusDeviceNo + ".1DN", 0x2000 + modbusDeviceNo * 0x100 + 7, LogicType.positiveLogic });
            Rows.Add(new object[] { dev, modbusDeviceNo, "R" + (_nextInput + 1), "R" + modbusDeviceNo + ".2DN", 0x2000 + modbusDeviceNo * 0x100 + 15, LogicType.positiveLogic });
            _nextInput += 2;

            Rows.Add(new object[] { dev, modbusDeviceNo, "RB" + _nextInput_Byte, "R" + modbusDeviceNo + ".1B", 0x2000 + modbusDeviceNo * 0x100, LogicType.positiveLogic });
            Rows.Add(new object[] { dev, modbusDeviceNo, "RB" + (_nextInput_Byte + 1), "R" + modbusDeviceNo + ".2B", 0x2000 + modbusDeviceNo * 0x100 + 8, LogicType.positiveLogic });
            _nextInput_Byte += 2;
            break;

          // Four 8-bit channels fill the 32-bit word: levels at bits 0, 8, 16 and 24, with flags
          // at bits 7, 15, 23 and 31.
          case DeviceType.DL_B10_RM54:

            Rows.Add(new object[] { dev, modbusDeviceNo, "Q" + _nextOutput, "Q" + modbusDeviceNo + ".1EN", modbusDeviceNo * 0x100 + 7, LogicType.positiveLogic });
            Rows.Add(new object[] { dev, modbusDeviceNo, "Q" + (_nextOutput + 1), "Q" + modbusDeviceNo + ".2EN", modbusDeviceNo * 0x100 + 15, LogicType.positiveLogic });
            Rows.Add(new object[] { dev, modbusDeviceNo, "Q" + (_nextOutput + 2), "Q" + modbusDeviceNo + ".3EN", modbusDeviceNo * 0x100 + 23, LogicType.positiveLogic });
            Rows.Add(new object[] { dev, modbusDeviceNo, "Q" + (_nextOutput + 3), "Q" + modbusDeviceNo + ".4EN", modbusDeviceNo * 0x100 + 31, LogicType.positiveLogic });
            _nextOutput += 4;

            Rows.Add(new object[] { dev, modbusDeviceNo, "QB" + _nextOutput_Byte, "Q" + modbusDeviceNo + ".1B", modbusDeviceNo * 0x100 + 0, LogicType.positiveLogic });
            Rows.Add(new object[] { dev, modbusDeviceNo, "QB" + (_nextOutput_Byte + 1), "Q" + modbusDeviceNo + ".2B", modbusDeviceNo * 0x100 + 8, LogicType.positiveLogic });
            Rows.Add(new object[] { dev, modbusDeviceNo, "QB" + (_nextOutput_Byte + 2), "Q" + modbusDeviceNo + ".3B", modbusDeviceNo * 0x100 + 16, LogicType.positiveLogic });
            Rows.Add(new object[] { dev, modbusDeviceNo, "QB" + (_nextOutput_Byte + 3), "Q" + modbusDeviceNo + ".4B", modbusDeviceNo * 0x100 + 24, LogicType.positiveLogic });
            _nextOutput_Byte += 4;

            Rows.Add(new object[] { dev, modbusDeviceNo, "R" + _nextInput, "R" + modbusDeviceNo + ".1DN", 0x2000 + modbusDeviceNo * 0x100 + 7, LogicType.positiveLogic });
            Rows.Add(new object[] { dev, modbusDeviceNo, "R" + (_nextInput + 1), "R" + modbusDeviceNo + ".2DN", 0x2000 + modbusDeviceNo * 0x100 + 15, LogicType.positiveLogic });
            // Written as 7 + 16 and 15 + 16, so these equal the output flags' 23 and 31.
            Rows.Add(new object[] { dev, modbusDeviceNo, "R" + (_nextInput + 2), "R" + modbusDeviceNo + ".3DN", 0x2000 + (modbusDeviceNo * 0x100) + 7 + 16, LogicType.positiveLogic });
            Rows.Add(new object[] { dev, modbusDeviceNo, "R" + (_nextInput + 3), "R" + modbusDeviceNo + ".4DN", 0x2000 + (modbusDeviceNo * 0x100) + 15 + 16, LogicType.positiveLogic });
            _nextInput += 4;

            Rows.Add(new object[] { dev, modbusDeviceNo, "RB" + _nextInput_Byte, "R" + modbusDeviceNo + ".1B", 0x2000 + modbusDeviceNo * 0x100, LogicType.positiveLogic });
            Rows.Add(new object[] { dev, modbusDeviceNo, "RB" + (_nextInput_Byte + 1), "R" + modbusDeviceNo + ".2B", 0x2000 + modbusDeviceNo * 0x100 + 8, LogicType.positiveLogic });
            Rows.Add(new object[] { dev, modbusDeviceNo, "RB" + (_nextInput_Byte + 2), "R" + modbusDeviceNo + ".3B", 0x2000 + (modbusDeviceNo * 0x100) + 16, LogicType.positiveLogic });
            Rows.Add(new object[] { dev, modbusDeviceNo, "RB" + (_nextInput_Byte + 3), "R" + modbusDeviceNo + ".4B", 0x2000 + (modbusDeviceNo * 0x100) + 16 + 8, LogicType.positiveLogic });


            _nextInput_Byte += 4;
            break;

          case DeviceType.DL_B12_RM54:

            Rows.Add(new object[] { dev, modbusDeviceNo, "Q" + _nextOutput, "Q" + modbusDeviceNo + ".1EN", modbusDeviceNo * 0x100 + 7, LogicType.positiveLogic });
            Rows.Add(new object[] { dev, modbusDeviceNo, "Q" + (_nextOutput + 1), "Q" + modbusDeviceNo + ".2EN", modbusDeviceNo * 0x100 + 15, LogicType.positiveLogic });
            Rows.Add(new object[] { dev, modbusDeviceNo, "Q" + (_nextOutput + 2), "Q" + modbusDeviceNo + ".3EN", modbusDeviceNo * 0x100 + 23, LogicType.positiveLogic });
            Rows.Add(new object[] { dev, modbusDeviceNo, "Q" + (_nextOutput + 3), "Q" + modbusDeviceNo + ".4EN", modbusDeviceNo * 0x100 + 31, LogicType.positiveLogic });
            _nextOutput += 4;

            Rows.Add(new object[] { dev, modbusDeviceNo, "QB" + _nextOutput_Byte, "Q" + modbusDeviceNo + ".1B", modbusDeviceNo * 0x100 + 0, LogicType.positiveLogic });
            Rows.Add(new object[] { dev, modbusDeviceNo, "QB" + (_nextOutput_Byte + 1), "Q" + modbusDeviceNo + ".2B", modbusDeviceNo * 0x100 + 8, LogicType.positiveLogic });
            Rows.Add(new object[] { dev, modbusDeviceNo, "QB" + (_nextOutput_Byte + 2), "Q" + modbusDeviceNo + ".3B", modbusDeviceNo * 0x100 + 16, LogicType.positiveLogic });
            Rows.Add(new object[] { dev, modbusDeviceNo, "QB" + (_nextOutput_Byte + 3), "Q" + modbusDeviceNo + ".4B", modbusDeviceNo * 0x100 + 24, LogicType.positiveLogic });
            _nextOutput_Byte += 4;

            Rows.Add(new object[] { dev, modbusDeviceNo, "R" + _nextInput, "R" + modbusDeviceNo + ".1DN", 0x2000 + modbusDeviceNo * 0x100 + 7, LogicType.positiveLogic });
            Rows.Add(new object[] { dev, modbusDeviceNo, "R" + (_nextInput + 1), "R" + modbusDeviceNo + ".2DN", 0x2000 + modbusDeviceNo * 0x100 + 15, LogicType.positiveLogic });
            Rows.Add(new object[] { dev, modbusDeviceNo, "R" + (_nextInput + 2), "R" + modbusDeviceNo + ".3DN", 0x2000 + (modbusDeviceNo * 0x100) + 7 + 16, LogicType.positiveLogic });
            Rows.Add(new object[] { dev, modbusDeviceNo, "R" + (_nextInput + 3), "R" + modbusDeviceNo + ".4DN", 0x2000 + (modbusDeviceNo * 0x100) + 15 + 16, LogicType.positiveLogic });
            _nextInput += 4;

            Rows.Add(new object[] { dev, modbusDeviceNo, "RB" + _nextInput_Byte, "R" + modbusDeviceNo + ".1B", 0x2000 + modbusDeviceNo * 0x100, LogicType.positiveLogic });
            Rows.Add(new object[] { dev, modbusDeviceNo, "RB" + (_nextInput_Byte + 1), "R" + modbusDeviceNo + ".2B", 0x2000 + modbusDeviceNo * 0x100 + 8, LogicType.positiveLogic });
            Rows.Add(new object[] { dev, modbusDeviceNo, "RB" + (_nextInput_Byte + 2), "R" + modbusDeviceNo + ".3B", 0x2000 + (modbusDeviceNo * 0x100) + 16, LogicType.positiveLogic });
            Rows.Add(new object[] { dev, modbusDeviceNo, "RB" + (_nextInput_Byte + 3), "R" + modbusDeviceNo + ".4B", 0x2000 + (modbusDeviceNo * 0x100) + 16 + 8, LogicType.positiveLogic });


            _nextInput_Byte += 4;
            break;

          // Adds 32 outputs and 32 inputs at the unit's own bus number; for number 5, "Q5.0" is
          // 0x500 and "R5.0" is 0x2500.
          case DeviceType.DL_G20xx:

            for (int i = 0; i <= 31; i++)
              Rows.Add(new object[] { dev, modbusDeviceNo, "Q" + (_nextOutput + i), "Q" + modbusDeviceNo + "." + i, (modbusDeviceNo * 0x100) + i, LogicType.positiveLogic });
            _nextOutput += 32;

            for (int i = 0; i <= 31; i++)
              Rows.Add(new object[] { dev, modbusDeviceNo, "R" + (_nextInput + i), "R" + modbusDeviceNo + "." + i, 0x2000 + (modbusDeviceNo * 0x100) + i, LogicType.positiveLogic });
            _nextInput += 32;
            break;



        }
      }

      /// <summary>
      /// Adds 32 bit rows per word, up to 32 words; zero or a negative size adds none. Virtual
      /// names run M0, M1, … continuously across words, so 32 words give M0–M1023.
      /// </summary>
      private void AddUserMemoary(int xSize)
      {
        int actual_soze = 32;
        int size = xSize > actual_soze ? actual_soze : xSize;

        for (int M_no = 0; M_no <= size - 1; M_no++)
          for (int i = 0; i <= 31; i++)
          {
            // Word numbers start at 64 in the operand's high byte: word 2, bit 5 is (64+2)*256+5 =
            // 0x4205.
            Rows.Add(new object[] { AreaType.UserArea, 0, "M" + _next_User_M, "M" + M_no + "." + i, (64 + M_no) * 0x100 + i, LogicType.positiveLogic });
            _next_User_M++;
          }


      }

      /// <summary>
      /// Same layout as user memory, with word numbers starting at 96.
      /// </summary>
      private void AddSystemMemoary(int xSize)
      {
        int actual_soze = 32;
        int size = xSize > actual_soze ? actual_soze : xSize;

        for (int S_no = 0; S_no <= size - 1; S_no++)
          for (int i = 0; i <= 31; i++)
          {
            // Word 16, bit 3 is (96+16)*256+3 = 0x7003. With the default 32 words, every name
            // Get_addr can return (N16.0–N31.31) has a row.
            Rows.Add(new object[] { AreaType.SystemArea, 0, "N" + _next_system_N, "N" + S_no + "." + i, (96 + S_no) * 0x100 + i, LogicType.positiveLogic });
            _next_system_N++;
          }

      }

      /// <summary>
      /// Adds 16 timers with four rows each. Timers 0–7 use the TS prefix and timers 8–15 the TM
      /// prefix, and each timer's operands use high byte 240 plus the timer index.
      /// </summary>
      private void AddTimer()
      {
        string timerName;
        int timerNum;

        // The virtual numbers come from one shared counter, so the TS rows are TS0–TS31 and the TM
        // rows continue at TM32–TM63.
        for (int i = 0; i <= 15; i++)
        {
          if (i < 8)
          {
            timerName = "TS";
            timerNum = i;
          }
          else
          {
            timerName = "TM";
            timerNum = i - 8;
          }


          // For i = 10 (physical "TM2"), the DN row gets operand 250*256+31 = 0xFA1F and the EN
          // row gets 0xFA0F.
          Rows.Add(new object[] { AreaType.TimerArea, 0, timerName + _next_timer, timerName + timerNum + ".DN", (240 + i) * 0x100 + 31, LogicType.positiveLogic });
          _next_timer++;
          Rows.Add(new object[] { AreaType.TimerArea, 0, timerName + _next_timer, timerName + timerNum + ".EN", (240 + i) * 0x100 + 15, LogicType.positiveLogic });
          _next_timer++;
          // PRE starts at bit 0 and CNT at bit 16; IsAnalogueAddr treats both as 14-bit values.
          Rows.Add(new object[] { AreaType.TimerArea, 0, timerName + _next_timer, timerName + timerNum + ".PRE", (240 + i) * 0x100, LogicType.positiveLogic });
          _next_timer++;
          Rows.Add(new object[] { AreaType.TimerArea, 0, timerName + _next_timer, timerName + timerNum + ".CNT", (240 + i) * 0x100 + 16, LogicType.positiveLogic });
          _next_timer++;
        }
      }


    }

    /// <summary>
    /// Maps a function block number to the system memory bit that stores it.
    /// </summary>
    public class FunBlock_storage
    {
      public static string Get_addr(int xFunBlockNo)
      {
        // Numbers outside 0–511 return an empty string instead of a name.
        if (xFunBlockNo >= 512 || xFunBlockNo < 0) return string.Empty;

        // Blocks take 32 bits per N word, starting at N16: block 100 gives word 100/32+16 = 19,
        // bit 100%32 = 4, so "N19.4"; block 511 gives "N31.31".
        int action_no = (xFunBlockNo / 32) + 16;
        int iBlockNo = (xFunBlockNo % 32);

        return "N" + action_no + "." + iBlockNo;
      }

    }


    /// <summary>
    /// The constructor of AddrMap parses the deviceType column by these member names.
    /// </summary>
    public enum DeviceType
    {
      DL_B10A,
      DL_B10_ROC8,
      DL_B10_RM2D,
      DL_B10_RM5D,
      DL_B10_RM54,
      DL_G20xx,

      DL_B12C,
      DL_B12_ROC8,
      DL_B12_RM2D,
      DL_B12_RM5D,
      DL_B12_RM54,

      /// <summary>
      /// AddDevice has no case for None, so a module listed with it adds no rows.
      /// </summary>
      None
    }

    /// <summary>
    /// Set from the first character of a name: "/" rising, "\" falling, "-" NOT, anything else
    /// nothing.
    /// </summary>
    public enum ModifierType
    {
      xRisingEdge,
      xFallingEgde,
      xNot,
      xNothing
    }

    /// <summary>
    /// AddrMap stores these values in the deviceType column for timer and memory rows, and Length
    /// uses them to choose a counter.
    /// </summary>
    public enum AreaType
    {
      InputArea,
      InputByteArea,
      OutputArea,
      OutputByteArea,
      UserArea,
      SystemArea,
      TimerArea

    }

    /// <summary>
    /// FunTypeDesc gives each of these members its own label.
    /// </summary>
    public enum FunType
    {
      none_fun,
      toggle_fun,
      push_fun,
      toff_fun,
      rtc_fun,
      master_fun,
      master_toggle_fun,
      and_fun,
      or_fun,
      xor_fun,
      not_fun,
      ons_fun
    }

    /// <summary>
    /// PhyAddr swaps the edge flags and reverses NOT when a row carries NegativeLogic.
    /// </summary>
    public enum LogicType
    {
      positiveLogic,
      NegativeLogic
    }

    public enum MasterOutputType
    {
      type_on,
      type_off,
      type_toggle,
      type_byteAddr,
      type_wordAddr
    }

  }

}
