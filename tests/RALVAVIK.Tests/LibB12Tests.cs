/*
 * Checks the B12 device model from address layout to generated virtual code. A sample device is
 * built and its address and variable maps created. Its function blocks and entities are compiled
 * to Cls_vCode lists. Message sets, station ids and name helpers are exercised too. DeviceInfo
 * must be set before Create_addrMap, and the tests always create the address map before the
 * variable map. One VCodeGenerator is reused while different blocks are placed in FunBlocks[0],
 * and each Generate call reads the block that is there at that moment.
 */
using System;
using System.Linq;
using RALVAVIK.Lib.Devices.B12;
using RALVAVIK.Lib.Tools;
using Xunit;

namespace RALVAVIK.Tests
{
    public class LibB12Tests
    {
        // a 4-in/4-out module with 8 M bits and 4 W words, one bit and one word variable and a timer
        static B12DVM Device()
        {
            // DeviceInfo comes from entry 1 of the generated device list; without it
            // Create_addrMap throws.
            var d = new B12DVM(8, 4, 2, "DL-B12-UC4") { DeviceInfo = B12_sFun.Generate_deviceDBF().DeviceInfo_list[1] };
            // lamp is pinned to Q1 and global with a message set, flag gets allocated bit storage,
            // level is a word variable, and the empty block is filled in by the code tests.
            d.Variables_data.Add(new VariableData { Name = "lamp", PhyAddr = "Q1", IsGlobal = true, MsgSet_available = new MsgSet("05-R") });
            d.Variables_data.Add(new VariableData { Name = "flag" });
            d.Variables_data.Add(new VariableData { Name = "level", AddrType = AddrType.WordAddr, MaxMsgLength_word = 2 });
            d.AdvEntities.Add(new AdvEntity { Name = "t1", EntityNo = 0 });
            d.FunBlocks.Add(new FunBlockData());
            d.Create_addrMap();
            d.Create_variMap();
            return d;
        }

        /// <summary>
        /// Compares code lists by Vcode value only.
        /// </summary>
        static int[] Codes(System.Collections.Generic.List<Cls_vCode> l) => l.Select(c => c.Vcode).ToArray();

        [Fact]
        public void AddrMapAndAllocatorLayOutTheDevice()
        {
            var d = Device();
            // Bit rows list the 4 outputs, the 4 inputs, then M4 to M7.
            Assert.Equal(new[] { "Q0", "Q1", "Q2", "Q3", "R0", "R1", "R2", "R3", "M4", "M5", "M6", "M7" },
                d.PhyAddr_bit.Rows.Cast<System.Data.DataRow>().Select(r => r["PhyAddr"].ToString()));
            Assert.Equal(4, d.PhyAddr_word.Rows.Count);
            // M4 sits at 0x44 = 68, the same first free bit the allocator below hands out.
            Assert.Contains("M4 : BitAddr : 0x44", d.AddrMap.Diag);
            Assert.Throws<NullReferenceException>(() => new B12DVM(8, 4, 2, "DL-B12-UC4").Create_addrMap());   // no DeviceInfo

            // free bits are handed out past the used banks, reserved bits skipped
            var a = new Cls_storageAllocator { QSize = 32, RSize = 32, DSize = 10, WSize = 4 };
            a.Setup_lastValue();
            Assert.Equal(68, a.Get_next_m());
            // Three words are reserved from 14, so the next single word is 17 = 14 + 3.
            Assert.Equal(14, a.Get_next_w(3));
            Assert.Equal(17, a.Get_next_w(1));
            var m1 = new Cls_storageAllocator { QSize = 32, RSize = 32, MSize = 1 };
            m1.Setup_lastValue();
            Assert.Equal(68, m1.Get_next_m());                  // 65 to 67 stay reserved past the M bank
        }

        [Fact]
        public void VariablesGetStorageAndOperands()
        {
            var d = Device();
            var bit = new ClsVari_bit(d.VariMap_bit);
            // lamp is Q1, so 1; flag got bit 4 and / adds 0x8000; t1's EN bit is 5 and # adds
            // 0x1000; $Always_on is 64 and - adds 0x2000.
            Assert.Equal(1, bit.Get_operand("lamp"));
            Assert.Equal(4 + 0x8000, bit.Get_operand("/flag"));
            Assert.Equal(5 + 0x1000, bit.Get_operand("#t1.EN"));
            Assert.Equal(64 + 0x2000, bit.Get_operand("-$Always_on"));
            // An unknown name throws ArgumentException, while a bit variable asked of the word map
            // throws a plain Exception.
            Assert.Throws<ArgumentException>(() => bit.Get_operand("nothing"));
            var word = new ClsVari_word(d.VariMap_word);
            // level got word 4 and the timer's CNT word 7.
            Assert.Equal(4, word.Get_operand("level"));
            Assert.Equal(7, word.Get_operand("t1.CNT"));
            Assert.Throws<Exception>(() => word.Get_operand("lamp"));

            // Of the three variables only lamp is global, giving the single row with its name,
            // operand and command.
            d.Create_globalMsg();
            var g = d.GlobalMsg.Rows.Cast<System.Data.DataRow>().Single();
            Assert.Equal(("lamp", 1, "05-R"), (g["VariName"], (int)g["Operand"], g["MsgCmd"]));
        }

        [Fact]
        public void FunBlocksGenerateVCode()
        {
            var d = Device();
            var push = d.FunBlocks[0];
            push.Fun = FunEnum.push_fun;
            // Slots 0 and 1 are ORed and slot 4 ANDed in, as Disp_input shows, and - negates R2.
            push.Inputs[0] = "R0"; push.Inputs[1] = "R1"; push.Inputs[4] = "-R2";
            push.Outputs = "lamp";
            Assert.Equal("Push", push.Disp_fun);
            Assert.Equal(" (  ( R0 | R1 )  & -R2 ) ", push.Disp_input);
            d.Create_funBLock_vCode();
            // (R0 OR R1) AND NOT R2 into the block's storage, then push lamp on it
            Assert.Equal(new[] { 0xFF11, 32, 33, 7, 0xFF10, 7, 34 + 0x2000, 11, 0xFF02, 11, 1 }, Codes(push.VCode));

            var master = new FunMasterData();
            master.DT_bit.Rows.Add("On", "Q0");
            master.DT_bit.Rows.Add("Toggle", "Q2");
            // A master block reads its bit actions and word loads from JSON in Outputs; its
            // condition R3 appears as 35, and the load 0x0010 appears as 16 into W0 as word 0.
            master.DT_word.Rows.Add("Load", "0x0010", "W0");
            d.FunBlocks[0] = new FunBlockData { Fun = FunEnum.master_fun, ActionOn = "R3", Outputs = Tools_sFun.Get_json(master) };
            var gen = new VCodeGenerator(d);
            Assert.Equal(new[] { 0xFF07, 35, 0xFFE0, 0, 0xFFE2, 2, 0xFFEF, 0xFF0D, 35, 16, 0 }, Codes(gen.Generate(0)));

            var msg = new FunMsgData { DeviceNo = 5, MsgCmd = "05-R", Operand = 3, VariName = "lamp" };
            d.FunBlocks[0] = new FunBlockData { Fun = FunEnum.msg_fun, ActionOn = "R3", Outputs = Tools_sFun.Get_json(msg) };
            // 0x9003 is the 05-R command code 0x9000 from Get_msgCmd plus operand 3.
            Assert.Equal(new[] { 0xFF09, 35, 0x00FF, 0xFF05, 5, 0x9003, 1 }, Codes(gen.Generate(0)));
            // Xvcode pairs each code with a diagnostic line of hex value, tab and name.
            Assert.Equal("0xFF09\tMsg", gen.Xvcode[0].Diag);

            // load and move carry their condition as the master's do
            d.FunBlocks[0] = new FunBlockData { Fun = FunEnum.load_fun, ActionOn = "R3", Outputs = Tools_sFun.Get_json(new FunLoadData { Word_load = "0x0010", Word_output = "W0" }) };
            Assert.Equal(new[] { 0xFF0D, 35, 16, 0 }, Codes(gen.Generate(0)));
            d.FunBlocks[0] = new FunBlockData { Fun = FunEnum.mov_fun, ActionOn = "R3", Outputs = Tools_sFun.Get_json(new FunMoveData { Word_input = "level", Word_output = "W0" }) };
            // The move reads level from word 4 into W0.
            Assert.Equal(new[] { 0xFF0E, 35, 4, 0 }, Codes(gen.Generate(0)));
        }

        [Fact]
        public void EntitiesAndInstallationGiveConfigCode()
        {
            var d = Device();
            d.Create_advEntity_vCode();
            Assert.Equal(new[] { 1, 64, 0, 5, 6, 6, 7 }, Codes(d.AdvEntity_vCode));
            d.AdvEntities.Add(new AdvEntity { Name = "x", EntityType = (EntityEnum)2 });   // a type with no record
            d.Create_advEntity_vCode();
            // Creating entity code again rebuilds the list rather than appending, and a type with
            // no record adds nothing.
            Assert.Equal(new[] { 1, 64, 0, 5, 6, 6, 7 }, Codes(d.AdvEntity_vCode));
            var vm = new B12VM();
            vm.B12_devices.Add(d);
            // Config code is generated over every device in B12_devices.
            vm.Generate_config_vCode();
            Assert.Equal(new[] { 0xFFF1, 1, 17 * 0x100 + 0xFF, 0xFE02 }, Codes(vm.B12_config_vCode));
        }

        [Fact]
        public void MessageSetsStationIdsAndCodeNames()
        {
            // Spaces are trimmed, unknown entries dropped and the rest reordered.
            var set = new MsgSet(" 10 , 05-PR,bogus,03");
            Assert.Equal("05-PR,03,10", set.CS_string);
            Assert.True(set.Has_bitMsg && set.Has_wordMsg && !set.Has_noMsg);
            Assert.Equal(0x9000, B12_sFun.Get_msgCmd("05-R"));
            Assert.Equal(0x0010, B12_sFun.Get_msgCmd("10"));

            var sid = new SID { Value = 0x123456 };
            // A SID holds 24 bits: Xarray is big-endian, HighWord the top byte and LowWord the low
            // 16 bits, and a value over 0xFFFFFF throws.
            Assert.Equal(new byte[] { 0x12, 0x34, 0x56 }, sid.Xarray);
            Assert.Equal((0x12, 0x3456), (sid.HighWord, sid.LowWord));
            Assert.Throws<ArgumentException>(() => sid.Value = 0x1000000);
            var inst = new B12_installation();
            inst.XsidPair.Add(new SIDpair { DeviceNo = 3, SID = sid });
            // An unpaired device 7 gets 0xFFFF07, while a paired number returns the stored
            // instance itself.
            Assert.Equal(0xFFFF07, inst.Get_SID(7).Value);
            Assert.Same(sid, inst.Get_SID(3));

            Assert.Equal("Master toggle", OpCode.Get_desc(OpCode.xMaster_toggle));
            Assert.Equal("Move word", B12_sFun.FunEnumDesc(FunEnum.mov_fun));
            var addr = new Addr();
            addr.Rows.Add("Q0", 0); addr.Rows.Add("M1", 65); addr.Rows.Add("R0", 32);
            // RemoveRow("QR") marks the Q and R rows Deleted rather than dropping them, so M1 is
            // the only live row.
            addr.RemoveRow("QR");
            Assert.Equal("M1", addr.Rows.Cast<System.Data.DataRow>().Single(r => r.RowState != System.Data.DataRowState.Deleted)["PhyAddr"]);
        }
    }
}
