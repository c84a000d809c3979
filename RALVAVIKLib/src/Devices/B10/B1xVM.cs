/*
 * Builds and queries the address space of a bus of B10 modules. AddrMap turns a table of modules,
 * ordered by modbusNo, into rows that link a sequential virtual address (such as R5 or QB1) to a
 * physical address (such as Q2.LB) and to a numeric operand. Timer, user-memory and system-memory
 * rows follow the module rows. VirAddr and PhyAddr look an address up in such a table and add an
 * edge or NOT modifier to its operand. B10_Maddr turns a physical R or Q address into a
 * holding-register number and bit range. Small helpers pack times, name function types and place
 * function blocks in N memory.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.IO;
using RALVAVIK.Lib.Comm.Modbus;

namespace RALVAVIK.Lib.Devices.B10
{
	public class B1xVM
	{
		/// <summary>
		/// Maps each FunType to its display label. Any integer cast to FunType outside the declared
		/// members falls to the default and yields "unknown".
		/// </summary>
		public static string FunTypeDesc(FunType funType)
		{
			switch (funType)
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
				default:
					return "unknown";
			}
		}

		/// <summary>
		/// Returns a register number only for R0.0 through R0.31, compared without regard to case,
		/// as 12288 plus the bit. For example, "r0.5" gives 12293. An empty string, or any other
		/// text such as "R1.0", gives null. A null argument throws on the Length check.
		/// </summary>
		public static int? Fun5Addr(string addr)
		{
			if (addr.Length == 0)
			{
				return null;
			}
			for (int x = 0; x < 32; x++)
			{
				string candidate = string.Format("R0.{0}", x);
				if (candidate.ToLower() == addr.ToLower())
				{
					return 12288 + x;
				}
			}
			return null;
		}
	
		/// <summary>
		/// Checks run in a fixed order: address number, then range, then bit part. The first check
		/// that fails sets Valid to false and the constructor returns before any register is
		/// assigned. Only the R and Q address types get a register. Every other type is marked
		/// invalid.
		/// </summary>
		public class B10_Maddr : MAddrDecoder
		{
			public B10_Maddr(string mAddr) : base(mAddr)
			{
				if (this.Check_AddNum() != 0)
				{
					return;
				}
				if (this.Check_AddRange() != 0)
				{
					return;
				}
				if (this.Check_Bit() != 0)
				{
					return;
				}
				switch (this.XAddrType) 
				{
					case "R":
					{
						this.XRegType = RegType.hReg;
						// Each address number spans two 16-bit holding registers, and R addresses
						// start 16 registers after Q addresses because 32 / 2 is 16 in integer
						// arithmetic. For example, R3 starts at 3 * 2 + 16 = 22.
						this.StartingRegister = this.AddrNumber * 2 + 32 / 2;
						// Bits 16 to 31 belong to the second register of the pair, so the register
						// moves up one and the bit is rebased. For example, R3.HB has bit 16, so
						// it becomes register 23, bit 0.
						if (this.IsBitAddr && this.BitPosition > 15)
						{
							this.StartingRegister = this.StartingRegister + 1;
							this.BitPosition = this.BitPosition - 16;
						}
						this.Set_Mask();
						break;
					}
					case "Q":
					{
						this.XRegType = RegType.hReg;
						// For example, Q3 gives register 6, and Q3.HEN (bit 31) becomes register
						// 7, bit 15.
						this.StartingRegister = this.AddrNumber * 2;
						if (this.IsBitAddr && this.BitPosition > 15)
						{
							this.StartingRegister = this.StartingRegister + 1;
							this.BitPosition = this.BitPosition - 16;
						}
						this.Set_Mask();
						break;
					}
					default:
					{
						this.Valid = false;
						break;
					}
				}
			}
			
			/// <summary>
			/// Accepts only text that Convert.ToInt32 can parse and that is no more than 31. Any
			/// parse exception is caught and turned into Valid = false with a -1 result.
			/// </summary>
			private int Check_AddNum()
			{
				int iRtn = 0;
				try 
				{
					this.AddrNumber = Convert.ToInt32(this.XAddr);
					if (this.AddrNumber > 31)
					{
						this.Valid = false;
						iRtn = -1;
					}
				}
				catch
				{
					this.Valid = false;
					iRtn = -1;
				}
				return iRtn;
			}
		
			/// <summary>
			/// Any range text makes the address invalid, so only single addresses are decoded.
			/// </summary>
			private int Check_AddRange()
			{
				if (this.XAddrRange.Length != 0)
				{
					this.Valid = false;
					return -1;
				}
				else
				{
					return 0;
				}
			}
		
			/// <summary>
			/// Sets IsBitAddr from whether bit text is present. It then fixes the starting bit and
			/// width, and rejects any combination that runs past bit 31 of the 32-bit register
			/// pair.
			/// </summary>
			private int Check_Bit()
			{
				int iRtn = 0;
				try 
				{
					this.IsBitAddr = this.XBitAddr.Length != 0;
					if (this.IsBitAddr)
					{
						// The names are matched case-sensitively. For example, "lb" falls to the
						// numeric branch, fails to parse, and the address becomes invalid through
						// the catch.
						switch (this.XBitAddr) 
						{
							case "LB":
							{
								this.BitPosition = 0;
								this.NoOfBit = 8;
								break;
							}
							case "HB":
							{
								this.BitPosition = 16;
								this.NoOfBit = 8;
								break;
							}
							case "LEN":
							{
								// LEN and LDN resolve to the same bit 15, and HEN and HDN to bit
								// 31. The enable and done names differ only in the address type
								// that carries them.
								this.BitPosition = 15;
								this.NoOfBit = 1;
								break;
							}
							case "HEN":
							{
								this.BitPosition = 31;
								this.NoOfBit = 1;
								break;
							}
							case "LDN":
							{
								this.BitPosition = 15;
								this.NoOfBit = 1;
								break;
							}
							case "HDN":
							{
								this.BitPosition = 31;
								this.NoOfBit = 1;
								break;
							}
							default:
							{
								// A numeric bit is read with an optional width, and the width
								// defaults to 1. For example, bit 12 with range 8 gives positions
								// 12 to 19.
								this.BitPosition = Convert.ToInt32(this.XBitAddr);
								if (this.XBitRange.Length != 0)
								{
									this.NoOfBit = Convert.ToInt32(this.XBitRange);
								}
								else
								{
									this.NoOfBit = 1;
								}
								break;
							}
						}
					}
					// This check also runs when no bit part is given, using whatever BitPosition
					// and NoOfBit already hold. For example, bit 30 with width 4 gives 34, so the
					// address is rejected.
					if (this.BitPosition + this.NoOfBit > 32)
					{
						this.Valid = false;
						return -1;
					}
				}
				catch
				{
					this.Valid = false;
					iRtn = -1;
				}
				return iRtn;
			}
		}
	
		/// <summary>
		/// Derives the status, enable and done addresses that go with a dimmer control byte. Only
		/// the exact, case-sensitive strings "Q3.HB" and "Q3.LB" are recognised. Any other input
		/// leaves Valid false and all three address properties null.
		/// </summary>
		public class B10_RM2D_addr
		{
			public bool Valid
			{
				get;
				set;
			}
			
			public string StatusAddr
			{
				get;
				set;
			}
			
			public string EnbitAddr
			{
				get;
				set;
			}
			
			public string DnBitAddr
			{
				get;
				set;
			}
			
			public B10_RM2D_addr(string ctrlAddr)
			{
				this.Valid = true;
				switch (ctrlAddr) {
					case "Q3.HB":
					{
						this.StatusAddr = "R3.HB";
						this.EnbitAddr = "Q3.HEN";
						this.DnBitAddr = "R3.HDN";
						break;
					}
					case "Q3.LB":
					{
						this.StatusAddr = "R3.LB";
						this.EnbitAddr = "Q3.LEN";
						this.DnBitAddr = "R3.LDN";
						break;
					}
					default:
					{
						this.Valid = false;
						break;
					}
				}
			}
		}
	
		/// <summary>
		/// Numeric opcode constants, all between 65281 and 65535. They are public static fields
		/// without readonly, so any code can change them at run time.
		/// </summary>
		public class OpCode
		{
			
			public static int xProgram_start = 65520;
			
			public static int xConfig_start = 65521;
			
			public static int xProgram_end = 65535;
			
			public static int xSkip = 65527;
			
			public static int xToggle = 65281;
			
			public static int xBell = 65282;
			
			public static int xTOFF = 65283;
			
			public static int xTON = 65284;
			
			public static int xTSHOT = 65285;
			
			public static int xRTC = 65286;
			
			public static int xMaster = 65287;
			
			public static int xONS = 65288;
			
			public static int xAnd = 65296;
			
			public static int X_Or = 65297;
			
			public static int xXOR = 65298;
			
			public static int xNOT = 65299;
			
			public static int xMaster_on_list = 65504;
			
			public static int xMaster_off_list = 65505;
			
			public static int xMaster_toggle_list = 65506;
			
			public static int xMaster_Byte_addr = 65507;
			
			public static int xMaster_Word_addr = 65508;
			
			public static int xMaster_end_List = 65519;
			
			public static int xMaster_toggle = 65528;
		}
	
		/// <summary>
		/// AddrMap parses these names from the module table's deviceType text. None has no case in
		/// AddDevice, so a module of that type adds no rows.
		/// </summary>
		public enum DeviceType
		{
			DL_B10A = 0,
			
			DL_B10_ROC8 = 1,
			
			DL_B10_RM2D = 2,
			
			DL_B10_RM5D = 3,
			
			DL_B10_RM54 = 4,
			
			DL_G20xx = 5,
			
			None = 6
		}
		
		// ReSharper disable once InconsistentNaming
		public enum FunType
		{
			none_fun = 0,
			
			toggle_fun = 1,
			
			push_fun = 2,
			
			toff_fun = 3,
			
			rtc_fun = 4,
			
			master_fun = 5,
			
			master_toggle_fun = 6,
			
			and_fun = 7,
			
			or_fun = 8,
			
			xor_fun = 9,
			
			not_fun = 10,
			
			ons_fun = 11
		}
		
		public enum MasterOutputType
		{
			type_on = 0,
			
			type_off = 1,
			
			type_toggle = 2,
			
			type_byteAddr = 3,
			
			type_wordAddr = 4
		}
		
		/// <summary>
		/// Packs a time into one integer, with the hour in the upper part and the minute in the low
		/// byte (the value modulo 256).
		/// </summary>
		public class B10_Time
		{
			private readonly int _time;
			
			public int Hour
			{
				get
				{
					return _time / 256;
				}
			}
			
			public int Minute
			{
				get
				{
					return _time % 256;
				}
			}
			
			public string Display
			{
				get
				{
					return string.Format("{0:D2}", Hour) + ":" + string.Format("{0:D2}", Minute);
				}
			}
			
			public B10_Time(int xTime)
			{
				this._time = xTime;
			}
			
			public B10_Time(int xHour, int xMin)
			{
				// For example, 9:05 packs as 9 * 256 + 5 = 2309, and Display shows "09:05". A
				// minute value of 256 or more carries into the hour when the value is read back.
				this._time = xHour * 256 + xMin;
			}
		}
		
		/// <summary>
		/// Resolves a virtual address such as R3, with an optional one-character modifier prefix,
		/// to its operand through the virAddr column of an address map. Construction throws if the
		/// address is not in the map, so any instance that exists has Valid true.
		/// </summary>
		public class VirAddr
		{
			private ModifierType _modifier;
		
			private string _addr;
		
			private readonly DataTable _addrMap;
			
			public bool Valid => this._valid;
			
			public string ToStr => this._addr;
			
			private string _addr_full;
			
			public string VirAddr_full => this._addr_full;
			
			private int _operand;
			
			public int Operand => this._operand;
			
			private bool _valid = false;
		
			public VirAddr(DataTable xAddrMap, string xVirAddr_full)
			{
				this._addrMap = xAddrMap;
				this.Decode(xVirAddr_full);
			}
		
			private void Decode(string xVirtualAddr_full)
			{
				this._addr_full = xVirtualAddr_full;
				// The first character selects the modifier, and the rest of the text is the
				// address. An empty string makes Substring throw before any lookup.
				switch (this._addr_full.Substring(0, 1))
				{
					case "\\":
						this._modifier = ModifierType.xFallingEgde;
						break;
					case "/":
						this._modifier = ModifierType.xRisingEdge;
						break;
					case "-":
						this._modifier = ModifierType.xNot;
						break;
					default:
						this._modifier = ModifierType.xNothing;
						break;
				}
				if (this._modifier == ModifierType.xNothing)
				{
					this._addr = this._addr_full;
				}
				else
				{
					this._addr = this._addr_full.Substring(1, this._addr_full.Length - 1);
				}
				var dv = new DataView(this._addrMap);
				// Single quotes are doubled so that an address containing a quote stays a literal
				// inside the RowFilter expression.
				dv.RowFilter = "virAddr = '" + this._addr.Replace("'", "''") + "'";
				this._valid = dv.Count > 0;
				if (!this._valid)
				{
					throw new Exception("address not valid");
				}
				int opr = Convert.ToInt32(dv[0]["operand"]);
				// The modifier adds a fixed offset to the mapped operand, ignoring the row's logic
				// type. For example, "/R3" maps R3 (8195 on a B10A) to 8195 + 128 = 8323.
				switch (this._modifier)
				{
				    case ModifierType.xRisingEdge:
				    {
				        opr += 128;
				        break;
				    }
				    case ModifierType.xFallingEgde:
				    {
				        opr += 64;
				        break;
				    }
				    case ModifierType.xNot:
				    {
				        opr += 32;
				        break;
				    }
				}
				this._operand = opr;
			}
		}
	
		/// <summary>
		/// Resolves a physical address such as Q2.LB, with an optional modifier prefix, to an
		/// operand through the phyAddr column. The row's logicType decides how the modifier is
		/// applied.
		/// </summary>
		public class PhyAddr
		{
			private ModifierType _modifier;
		
			private string _addr;
		
			private readonly DataTable _addrMap;
			
			public bool Valid => this._valid;
			
			public string ToStr => this._addr;
			
			private string _addr_full;
			
			public string PhyAddr_full => this._addr_full;
			
			public ModifierType Modifier => this._modifier;

            private int _operand;
			
			public int Operand => this._operand;
			
			private bool _valid = false;
		
			public PhyAddr(DataTable xAddrMap, string xPhyAddr_full)
			{
			    // An empty address gives Valid false and operand 0 without storing the map or
			    // decoding anything.
			    if (xPhyAddr_full.Length == 0)
			    {
			        this._valid=false;
			        return;
			    }
				this._addrMap = xAddrMap;
				// The length test above runs before trimming. A string of only spaces therefore
				// reaches Decode as empty.
				this.Decode(xPhyAddr_full.Trim());
			}
		
			private void Decode(string xPhyAddr_full)
			{
				// Reached only for whitespace-only input: the operand is 0, Valid stays false and
				// the full address stays null.
				if (xPhyAddr_full.Length == 0)
				{
					this._operand = 0;
				}
				else
				{
					this._addr_full = xPhyAddr_full;
					switch (this._addr_full.Substring(0, 1))
					{
					    case "\\":
					    {
					        this._modifier = ModifierType.xFallingEgde;
					        break;
					    }
					    case "/":
					    {
					        this._modifier = ModifierType.xRisingEdge;
					        break;
					    }
					    case "-":
					    {
					        this._modifier = ModifierType.xNot;
					        break;
					    }
					    default:
					    {
					        this._modifier = ModifierType.xNothing;
					        break;
					    }
					}
					if (this._modifier == ModifierType.xNothing)
					{
						this._addr = this._addr_full; // decoded address is the same as original address so no modifier
					}
					else
					{
						this._addr = this._addr_full.Substring(1, this._addr_full.Length - 1); // remove modifier before convert the address
					}
					var dv = new DataView(this._addrMap) {RowFilter = "phyAddr = '" + this._addr.Replace("'", "''") + "'"};
				    this._valid = dv.Count > 0;
					if (!this._valid)
					{
						throw new Exception("invalid address <" + xPhyAddr_full + ">");
					}
					int opr = Convert.ToInt32(dv[0]["operand"]);
					// The logic type is parsed from the row's text. Text that matches no LogicType
					// name throws.
					var e = (LogicType)Enum.Parse(typeof(LogicType), dv[0]["logicType"].ToString());
					switch (e)
					{
					    // Positive logic uses the same offsets as VirAddr: rising edge +128,
					    // falling edge +64, NOT +32.
					    case LogicType.positiveLogic:
					    {
					        switch (this._modifier)
					        {
					            case ModifierType.xRisingEdge:
					            {
					                opr += 128;
					                break;
					            }
					            case ModifierType.xFallingEgde:
					            {
					                opr += 64;
					                break;
					            }
					            case ModifierType.xNot:
					            {
					                opr += 32;
					                break;
					            }
					        }
					        break;
					    }
					    // Non-positive logic swaps the edge offsets and inverts NOT. A plain
					    // address gets +32, and a NOT-prefixed one gets nothing. For example, with
					    // operand 259, "Q1.3" gives 291 and "-Q1.3" gives 259.
					    default:
					    {
					        switch (this._modifier)
					        {
					            case ModifierType.xRisingEdge:
					            {
					                opr += 64;
					                break;
					            }
					            case ModifierType.xFallingEgde:
					            {
					                opr += 128;
					                break;
					            }
					            case ModifierType.xNot:
					            {
					                break;
					            }
					            default:
					            {
					                opr += 32;
					                break;
					            }
					        }
					        break;
					    }
					}
					this._operand = opr;
				}
			}
			
			/// <summary>
			/// Looks for the suffix anywhere in the upper-cased address. .LB and .HB report 8 bits,
			/// and .PRE and .CNT report 14 bits. Anything else returns false with width 0,
			/// including the numbered byte names such as ".1B".
			/// </summary>
			public static bool IsAnalogueAddr(string xAddr, ref int xNoOfBit)
			{
				bool rtnValue = false;
				xNoOfBit = 0;
				string xAddr1 = xAddr.ToUpper();
				if (xAddr1.Contains(".LB") || xAddr1.Contains(".HB"))
				{
					xNoOfBit = 8;
					rtnValue = true;
				}
				else if (xAddr1.Contains(".PRE") || xAddr1.Contains(".CNT"))
				{
					xNoOfBit = 14;
					rtnValue = true;
				}
				return rtnValue;
			}
			
			/// <summary>
			/// True only when the first character is Q (in either case) and the address has an .LB
			/// or .HB suffix, with width 8. An empty string makes Substring throw.
			/// </summary>
			public static bool IsDimmer_output_LevelAddr(string xAddr, ref int xNoOfBit)
			{
				bool rtnValue = false;
				xNoOfBit = 0;
				string xAddr1 = xAddr.ToUpper();
				if (xAddr1.Substring(0, 1) == "Q")
				{
					if (xAddr1.Contains(".LB") || xAddr1.Contains(".HB"))
					{
						xNoOfBit = 8;
						rtnValue = true;
					}
				}
				return rtnValue;
			}

            /// <summary>
            /// Convenience overload that discards the width.
            /// </summary>
            public static bool IsDimmer_output_LevelAddr(string xAddr)
			{
				int xNoOfBit = 0;
				return IsDimmer_output_LevelAddr(xAddr, ref xNoOfBit);
			}
			
			/// <summary>
			/// Blank text is not a bit address, and neither is anything starting with N. Otherwise
			/// an address counts as a bit address unless it carries a byte (.LB/.HB) or analogue
			/// (.PRE/.CNT) suffix.
			/// </summary>
			public static bool IsBitAddress(string xAddr)
			{
				if (xAddr.Trim().Length == 0)
				{
					return false;
				}
				else
				{
					string xAddr1 = xAddr.ToUpper();
					string x0 = xAddr1.Substring(0, 1);
					if (x0 == "N")
					{
						return false;
					}
					if (!xAddr1.Contains(".LB") && !xAddr1.Contains(".HB") && !xAddr1.Contains(".PRE") && !xAddr1.Contains(".CNT"))
					{
						return true;
					}
					else
					{
						return false;
					}
				}
			}
		}
	
		public enum LogicType
		{
			positiveLogic = 0,
			
			NegativeLogic = 1
		}
	
		public enum ModifierType
		{
			xRisingEdge = 0,
			
			xFallingEgde = 1,
			
			xNot = 2,
			
			xNothing = 3
		}
		
		/// <summary>
		/// AddrMap stores these values in the deviceType column of the timer and memory rows, in
		/// place of a DeviceType.
		/// </summary>
		public enum AreaType
		{
			InputArea = 0,
			
			InputByteArea = 1,
			
			OutputArea = 2,
			
			OutputByteArea = 3,
			
			UserArea = 4,
			
			SystemArea = 5,
			
			TimerArea = 6
		}
		
		/// <summary>
		/// A DataTable whose rows map virtual addresses to physical addresses and operands. Each
		/// operand keeps the module or memory block number in its upper part (times 256) and the
		/// bit offset in its low byte. R inputs sit 8192 (32 * 256) above outputs, user M blocks
		/// start at 64, system N blocks at 96, and timers at 240.
		/// </summary>
		public class AddrMap : DataTable
		{
			/// <summary>
			/// Each counter holds the next free virtual index for one area. Numbering therefore
			/// continues across modules: a second ROC8 gets Q8 to Q15 after the first gets Q0 to
			/// Q7.
			/// </summary>
			private int _nextInput = 0;
			
			private int _nextOutput = 0;
			
			private int _nextInput_Byte = 0;
			
			private int _nextOutput_Byte = 0;
			
			private int _next_User_M = 0;
			
			private int _next_system_N = 0;
			
			private int _next_timer = 0;

            /// <summary>
            /// Returns how many virtual indices an area has handed out so far, which is the area's
            /// current counter value.
            /// </summary>
            private int Length(AreaType xArea)
			{
				switch (xArea)
				{
					case AreaType.InputArea:
					{
						return this._nextInput;
					}
					case AreaType.InputByteArea:
					{
						return this._nextInput_Byte;
					}
					case AreaType.OutputArea:
					{
						return this._nextOutput;
					}
					case AreaType.OutputByteArea:
					{
						return this._nextOutput_Byte;
					}
					case AreaType.UserArea:
					{
						return this._next_User_M;
					}
					case AreaType.SystemArea:
					{
						return this._next_system_N;
					}
					case AreaType.TimerArea:
					{
						return this._next_timer;
					}
					default:
					{
						return 0; // not allowed
					}
				}
			}
			/// <summary>
			/// Builds one line per row. The operand is shown as four lowercase hex digits, so 527
			/// appears as "020f".
			/// </summary>
			public string DiagAddrMap
			{get
				{
					var sb = new StringBuilder();
					for (var r = 0; r <= this.Rows.Count - 1; r++)
					{
						sb.AppendLine(this.Rows[r]["deviceTYpe"] + " : <" + this.Rows[r]["modbusNo"] + "> : <" + this.Rows[r]["virAddr"] + "> : <" + this.Rows[r]["phyAddr"] + "> : <" + $"{Convert.ToInt32(this.Rows[r]["operand"]):x4}" + "> : <" + this.Rows[r]["logicType"] + ">");
					}
					return sb.ToString();
				}
			}

			/// <summary>
			/// Writes the same fields as DiagAddrMap, tab-separated. StreamWriter replaces any
			/// existing file of that name.
			/// </summary>
			public void Dump_AddMap(string sFilename = "diagAddMap.txt")
			{
				var sw = new StreamWriter(sFilename);
				for (int r = 0; r <= this.Rows.Count - 1; r++)
				{
                    sw.WriteLine(this.Rows[r]["deviceTYpe"] + "\t\t" + this.Rows[r]["modbusNo"] + "\t\t" + this.Rows[r]["virAddr"] + "\t\t" + this.Rows[r]["phyAddr"] + "\t\t" + $"{Convert.ToInt32(this.Rows[r]["operand"].ToString()):x4}" + "\t\t" + this.Rows[r]["logicType"]);
				}
				sw.Close();
			}
		
			/// <summary>
			/// Adds the rows for one module and advances the matching counters. Only the listed
			/// device types add rows.
			/// </summary>
			private void AddDevice(int modbusDeviceNo, DeviceType dev)
			{
				switch (dev)
				{
					// The B10A always uses physical R0.x and operands 8192 + x, and writes 0 as
					// its modbusNo, whatever number it was given.
					case DeviceType.DL_B10A:
					{
						for (int x = 0; x <= 31; x++)
						{
							this.Rows.Add(dev,
							0,
							"R" + (this._nextInput + x),
							"R0."+x,
							8192+x,
							LogicType.positiveLogic);
						}
						
						this._nextInput += 32;
						break;
					}
					// For example, module 3 bit 5 gives physical Q3.5 with operand 3 * 256 + 5 =
					// 773.
					case DeviceType.DL_B10_ROC8:
					{
						for (int x = 0; x <= 7; x++)
						{
							this.Rows.Add(dev,
							modbusDeviceNo,
							"Q" + (this._nextOutput + x),
							"Q" + modbusDeviceNo + "." + x,
							modbusDeviceNo * 256 + x,
							LogicType.positiveLogic);
						}
						
						this._nextOutput += 8;
						break;
					}
					// Two channels at bits 15 (LEN) and 31 (HEN), each with an enable output, a
					// level byte, a done input and a status byte. For example, module 2 gives
					// Q2.LEN with operand 527 and R2.HDN with operand 8192 + 543 = 8735.
					case DeviceType.DL_B10_RM2D:
					{
						this.Rows.Add(dev,
						modbusDeviceNo,
						"Q" + this._nextOutput,
						"Q" + modbusDeviceNo + ".LEN",
						modbusDeviceNo * 256 + 15,
						LogicType.positiveLogic);
						
						this.Rows.Add(dev,
						modbusDeviceNo,
						"Q" + (this._nextOutput + 1),
						"Q" + modbusDeviceNo + ".HEN",
						modbusDeviceNo * 256 + 31,
						LogicType.positiveLogic);
						
						this._nextOutput += 2;
						this.Rows.Add(dev,
						modbusDeviceNo,
						"QB" + this._nextOutput_Byte,
						"Q" + modbusDeviceNo + ".LB",
						modbusDeviceNo * 256,
						LogicType.positiveLogic);
						
						this.Rows.Add(dev,
						modbusDeviceNo,
						"QB" + (this._nextOutput_Byte + 1),
						"Q" + modbusDeviceNo + ".HB",
						modbusDeviceNo * 256 + 16,
						LogicType.positiveLogic);
						
						this._nextOutput_Byte += 2;
						this.Rows.Add(dev,
						modbusDeviceNo,
						"R" + this._nextInput,
						"R" + modbusDeviceNo + ".LDN",
						8192+modbusDeviceNo * 256 + 15,
						LogicType.positiveLogic);
						
						this.Rows.Add(dev,
						modbusDeviceNo,
						"R" + (this._nextInput + 1),
						"R" + modbusDeviceNo + ".HDN",
						8192+modbusDeviceNo * 256 + 31,
						LogicType.positiveLogic);
						
						this._nextInput += 2;
						this.Rows.Add(dev,
						modbusDeviceNo,
						"RB" + this._nextInput_Byte,
						"R" + modbusDeviceNo + ".LB",
						8192+modbusDeviceNo * 256,
						LogicType.positiveLogic);
						
						this.Rows.Add(dev,
						modbusDeviceNo,
						"RB" + (this._nextInput_Byte + 1),
						"R" + modbusDeviceNo + ".HB",
						8192+modbusDeviceNo * 256 + 16,
						LogicType.positiveLogic);
						
						this._nextInput_Byte += 2;
						break;
					}
					// Same layout as the RM2D, but with two 8-bit channels: enable and done at
					// bits 7 and 15, and bytes at bits 0 and 8.
					case DeviceType.DL_B10_RM5D:
					{
						this.Rows.Add(dev,
						modbusDeviceNo,
						"Q" + this._nextOutput,
						"Q" + modbusDeviceNo + ".1EN",
						modbusDeviceNo * 256 + 7,
						LogicType.positiveLogic);
						
						this.Rows.Add(dev,
						modbusDeviceNo,
						"Q" + (this._nextOutput + 1),
						"Q" + modbusDeviceNo + ".2EN",
						modbusDeviceNo * 256 + 15,
						LogicType.positiveLogic);
						
						this._nextOutput += 2;
						this.Rows.Add(dev,
						modbusDeviceNo,
						"QB" + this._nextOutput_Byte,
						"Q" + modbusDeviceNo + ".1B",
						modbusDeviceNo * 256,
						LogicType.positiveLogic);
						
						this.Rows.Add(dev,
						modbusDeviceNo,
						"QB" + (this._nextOutput_Byte + 1),
						"Q" + modbusDeviceNo + ".2B",
						modbusDeviceNo * 256 + 8,
						LogicType.positiveLogic);
						
						this._nextOutput_Byte += 2;
						this.Rows.Add(dev,
						modbusDeviceNo,
						"R" + this._nextInput,
						"R" + modbusDeviceNo + ".1DN",
						8192 + modbusDeviceNo * 256 + 7,
						LogicType.positiveLogic);
						
						this.Rows.Add(dev,
						modbusDeviceNo,
						"R" + (this._nextInput + 1),
						"R" + modbusDeviceNo + ".2DN",
						8192 + modbusDeviceNo * 256 + 15,
						LogicType.positiveLogic);
						
						this._nextInput += 2;
						this.Rows.Add(dev,
						modbusDeviceNo,
						"RB" + this._nextInput_Byte,
						"R" + modbusDeviceNo + ".1B",
						8192+modbusDeviceNo * 256,
						LogicType.positiveLogic);
						
						this.Rows.Add(dev,
						modbusDeviceNo,
						"RB" + (this._nextInput_Byte + 1),
						"R" + modbusDeviceNo + ".2B",
						8192+modbusDeviceNo * 256 + 8,
						LogicType.positiveLogic);
						
						this._nextInput_Byte += 2;
						break;
					}
					// Four 8-bit channels: enable and done flags at bits 7, 15, 23 and 31, and
					// level or status bytes at bits 0, 8, 16 and 24.
					case DeviceType.DL_B10_RM54:
					{
						this.Rows.Add(dev,
						modbusDeviceNo,
						"Q" + this._nextOutput,
						"Q" + modbusDeviceNo + ".1EN",
						modbusDeviceNo * 256 + 7,
						LogicType.positiveLogic);
						
						this.Rows.Add(dev,
						modbusDeviceNo,
						"Q" + (this._nextOutput + 1),
						"Q" + modbusDeviceNo + ".2EN",
						modbusDeviceNo * 256 + 15,
						LogicType.positiveLogic);
						
						this.Rows.Add(dev,
						modbusDeviceNo,
						"Q" + (this._nextOutput + 2),
						"Q" + modbusDeviceNo + ".3EN",
						modbusDeviceNo * 256 + 23,
						LogicType.positiveLogic);
						
						this.Rows.Add(dev,
						modbusDeviceNo,
						"Q" + (this._nextOutput + 3),
						"Q" + modbusDeviceNo + ".4EN",
						modbusDeviceNo * 256 + 31,
						LogicType.positiveLogic);
						
						this._nextOutput += 4;
						this.Rows.Add(dev,
						modbusDeviceNo,
						"QB" + this._nextOutput_Byte,
						"Q" + modbusDeviceNo + ".1B",
						modbusDeviceNo * 256,
						LogicType.positiveLogic);
						
						this.Rows.Add(dev,
						modbusDeviceNo,
						"QB" + (this._nextOutput_Byte + 1),
						"Q" + modbusDeviceNo + ".2B",
						modbusDeviceNo * 256 + 8,
						LogicType.positiveLogic);
						
						this.Rows.Add(dev,
						modbusDeviceNo,
						"QB" + (this._nextOutput_Byte + 2),
						"Q" + modbusDeviceNo + ".3B",
						modbusDeviceNo * 256 + 16,
						LogicType.positiveLogic);
						
						this.Rows.Add(dev,
						modbusDeviceNo,
						"QB" + (this._nextOutput_Byte + 3),
						"Q" + modbusDeviceNo + ".4B",
						modbusDeviceNo * 256 + 24,
						LogicType.positiveLogic);
						
						this._nextOutput_Byte += 4;
						this.Rows.Add(dev,
						modbusDeviceNo,
						"R" + this._nextInput,
						"R" + modbusDeviceNo + ".1DN",
						8192 + modbusDeviceNo * 256 + 7,
						LogicType.positiveLogic);
						
						this.Rows.Add(dev,
						modbusDeviceNo,
						"R" + (this._nextInput + 1),
						"R" + modbusDeviceNo + ".2DN",
						8192 + modbusDeviceNo * 256 + 15,
						LogicType.positiveLogic);
						
						this.Rows.Add(dev,
						modbusDeviceNo,
						"R" + (this._nextInput + 2),
						"R" + modbusDeviceNo + ".3DN",
						8192 + modbusDeviceNo * 256 + 7 + 16,
						LogicType.positiveLogic);
						
						this.Rows.Add(dev,
						modbusDeviceNo,
						"R" + (this._nextInput + 3),
						"R" + modbusDeviceNo + ".4DN",
						8192 + modbusDeviceNo * 256 + 15 + 16,
						LogicType.positiveLogic);
						
						this._nextInput += 4;
						this.Rows.Add(dev,
						modbusDeviceNo,
						"RB" + this._nextInput_Byte,
						"R" + modbusDeviceNo + ".1B",
											8192+modbusDeviceNo * 256,
						LogicType.positiveLogic);
						
						this.Rows.Add(dev,
						modbusDeviceNo,
						"RB" + (this._nextInput_Byte + 1),
						"R" + modbusDeviceNo + ".2B",
											8192+modbusDeviceNo * 256 + 8,
						LogicType.positiveLogic);
						
						this.Rows.Add(dev,
						modbusDeviceNo,
						"RB" + (this._nextInput_Byte + 2),
						"R" + modbusDeviceNo + ".3B",
											8192+modbusDeviceNo * 256 + 16,
						LogicType.positiveLogic);
						
						this.Rows.Add(dev,
						modbusDeviceNo,
						"RB" + (this._nextInput_Byte + 3),
						"R" + modbusDeviceNo + ".4B",
											8192+modbusDeviceNo * 256 + 16 + 8,
						LogicType.positiveLogic);
						
						this._nextInput_Byte += 4;
						break;
					}
					// Adds 32 outputs and 32 inputs for one module, so it uses 32 Q and 32 R
					// virtual indices.
					case DeviceType.DL_G20xx:
					{
						// outputs
						for (int x = 0; x <= 31; x++)
						{
							this.Rows.Add(dev,
							modbusDeviceNo,
							"Q" + (this._nextOutput + x),
							"Q" + modbusDeviceNo + "." + x,
							modbusDeviceNo * 256 + x,
							LogicType.positiveLogic);
						}
						this._nextOutput += 32;

                        // inputs
                        for (int x = 0; x <= 31; x++)
						{
							this.Rows.Add(dev,
							modbusDeviceNo,
							"R" + (this._nextInput + x),
							"R" + modbusDeviceNo + "." + x,
							8192+modbusDeviceNo * 256 + x,
							LogicType.positiveLogic);
						}
						this._nextInput += 32;
						break;
					}
				}
			}
			
			/// <summary>
			/// Adds at most 32 blocks of 32 bits each. The default of 6 gives M0 to M191, mapped to
			/// M0.0 to M5.31. For example, M1.2 has operand 65 * 256 + 2 = 16642. A size of zero or
			/// less adds nothing.
			/// </summary>
			private void AddUserMemoary(int xSize)
			{
				int max_block = 32; // maximum 32 blocks of user memory
				int block = xSize < max_block ? xSize : max_block; // maximum 32 block user memory
				for (int b = 0; b <= block - 1; b++)
				{
					for (int bp = 0; bp <= 31; bp++)
					{
						this.Rows.Add(AreaType.UserArea,
						0,
						"M" + this._next_User_M,
						"M" + b + "." + bp,
						(64 + b) * 256 + bp,
						LogicType.positiveLogic);
						this._next_User_M++;
					}
				}
			}
		
			/// <summary>
			/// Same scheme as user memory, starting at block 96. The default of 32 adds N0.0 to
			/// N31.31, so N0.0 has operand 24576. A smaller size leaves the higher N blocks without
			/// rows.
			/// </summary>
			private void AddSystemMemoary(int xSize)
			{
				int max_block = 32; // maximum 32 blocks of system memory
				int block = xSize < max_block ? xSize : max_block; // maximum 32 block system memory
				for (int b = 0; b <= block - 1; b++)
				{
					for (int bp = 0; bp <= 31; bp++)
					{
						this.Rows.Add(AreaType.SystemArea,
						0,
						"N" + this._next_system_N, // virtual address
						"N" + b + "." + bp, // physical address
						(96 + b) * 256 + bp,
						LogicType.positiveLogic);
						this._next_system_N++;
					}
				}
			}
			
			/// <summary>
			/// Adds 16 timers, TS0 to TS7 and then TM0 to TM7, each with DN, EN, PRE and CNT rows.
			/// </summary>
			private void AddTimer()
			{
				string addrType;
				int xAddr;
				
				// TS and TM share one virtual counter, so physical TM0.DN (t = 8) gets virtual
				// TM32 and operand 248 * 256 + 31 = 63519.
				for (int t = 0; t <= 15; t++)
				{
					if (t < 8)
					{
						// type S timer
						addrType = "TS";
						xAddr = t;
					}
					else
					{
						// type M timer
						addrType = "TM";
						xAddr = t - 8;
					}
					// for each timer we define 4 groups of addreses as the following:
					// *N.DN  PhyAddr = (240 + timer number) * 256 + 31
					// *N.EN  PhyAddr = (240 + timer number) * 256 + 15
					// *N.PRE PhyAddr = (240 + timer number) * 256 + 0
					// *N.CNT PhyAddr = (240 + timer number) * 256 + 16
					this.Rows.Add(AreaType.TimerArea,
					0,
					addrType + this._next_timer,
					addrType + xAddr + ".DN",
					(240 + t) * 256 + 31,
					LogicType.positiveLogic);
					this._next_timer++;
					this.Rows.Add(AreaType.TimerArea,
					0,
					addrType + this._next_timer,
					addrType + xAddr + ".EN",
					(240 + t) * 256 + 15,
					LogicType.positiveLogic);
					this._next_timer++;
					this.Rows.Add(AreaType.TimerArea,
					0,
					addrType + this._next_timer,
					addrType + xAddr + ".PRE",
					(240 + t) * 256,
					LogicType.positiveLogic);
					this._next_timer++;
					this.Rows.Add(AreaType.TimerArea,
					0,
					addrType + this._next_timer,
					addrType + xAddr + ".CNT",
					(240 + t) * 256 + 16,
					LogicType.positiveLogic);
					this._next_timer++;
				}
			}

		    /// <summary>
		    /// The module table must supply modbusNo and deviceType columns. If it has no rows,
		    /// only timers and memory are added. The same modbusNo listed twice adds its rows
		    /// twice.
		    /// </summary>
		    public AddrMap(DataTable xdt_modules, int xUserMemory_words = 6, int xSystemMemory_words = 32, string xDumpFile = "")
			{
				// Columns added by name only are string-typed, so operands are stored as text and
				// read back with Convert.ToInt32.
				this.Columns.Add("deviceType");
				this.Columns.Add("modbusNo");
				this.Columns.Add("virAddr");
				this.Columns.Add("phyAddr");
				this.Columns.Add("operand");
				this.Columns.Add("logicTYpe");
				// Devices are added in bus order: the view is sorted by modbusNo.
				var dv = new DataView(xdt_modules) {Sort = "modbusNo"};
				if (dv.Count > 0)
				{
					for (int i = 0; i <= dv.Count - 1; i++)
					{
						int id = Convert.ToInt32(dv[i]["modbusNo"]);
						// Enum.Parse accepts either a DeviceType name or its numeric text.
						// Anything else throws and stops construction.
						var e = (DeviceType)Enum.Parse(typeof(DeviceType), dv[i]["deviceType"].ToString());
						this.AddDevice(id, e);
					}
				}
				
				// add timer
				this.AddTimer();
				
				// add memory
				this.AddUserMemoary(xUserMemory_words);
				this.AddSystemMemoary(xSystemMemory_words);
				
				// dump diagnostic text file;
				if (xDumpFile.Trim().Length != 0)
					this.Dump_AddMap(xDumpFile);
			}
		}
		
		public class FunBlock_storage
		{

            /// <summary>
            /// Places function blocks 0 to 511 in system memory from block N16 onward. For example,
            /// block 37 gives "N17.5" and block 511 gives "N31.31". Out-of-range numbers give an
            /// empty string. These addresses have map rows only when AddrMap was built with enough
            /// system memory, which the default of 32 provides.
            /// </summary>
            public static string Get_addr(int xFunBlockNo)
			{
				if (xFunBlockNo >= 512 || xFunBlockNo < 0)
				{
					return string.Empty;
				}
				else
				{
					int add_n = xFunBlockNo / 32 + 16; // first 16*32 function block address are not available to user
					int add_bp = xFunBlockNo % 32;
					return "N" + add_n.ToString() + "." + add_bp.ToString();
				}
			}
		}
	}
}
