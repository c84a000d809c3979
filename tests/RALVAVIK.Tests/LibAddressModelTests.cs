/*
 * Checks the B10 and older B1x address models: parsing and encoding text addresses, dimmer and
 * time helpers, and the AddrMap that turns a table of bus modules into rows pairing virtual and
 * physical addresses. Modules builds that table with the modbusNo and deviceType columns the maps
 * read. Tests share nothing but a temp file that one of them creates and deletes.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using RALVAVIK.Lib.Comm.Modbus;
using RALVAVIK.Lib.Devices.B10;
using Xunit;

namespace RALVAVIK.Tests
{
    public class LibAddressModelTests
    {
        // modules listed out of bus order: the map must still follow modbusNo
        static DataTable Modules() => Modules((3, "DL_B10_RM2D"), (2, "DL_B10_ROC8"), (0, "DL_B10A"));

        /// <summary>
        /// Rows go in argument order, so the caller decides whether the table follows bus order.
        /// </summary>
        static DataTable Modules(params (int no, string type)[] modules)
        {
            var t = new DataTable();
            t.Columns.Add("modbusNo", typeof(int));
            t.Columns.Add("deviceType");
            foreach (var m in modules) t.Rows.Add(m.no, m.type);
            return t;
        }

        [Fact]
        public void PressCoilsAndFunctionNames()
        {
            // Case is ignored: r0.7 gives 0x3007, while bit 32 or an empty string gives null.
            Assert.Equal(0x3007, B10VM.Fun5Addr("r0.7"));
            Assert.Null(B10VM.Fun5Addr("R0.32"));
            Assert.Null(B10VM.Fun5Addr(""));
            Assert.Equal("Timed-OFF", B10VM.FunTypeDesc(B10VM.FunType.toff_fun));
            Assert.Equal("ONS", B10VM.FunTypeDesc(B10VM.FunType.ons_fun));
        }

        [Fact]
        public void ModbusAddressesDecodeToRegisterAndBits()
        {
            var r = new B10VM.B10_Maddr("R3.20");
            // R3.20 resolves to holding register 23, bit 4, one bit wide, and HB selects a whole
            // byte, 8 bits from bit 0 of register 7.
            Assert.Equal((RegType.hReg, 23, 4, 1), (r.XRegType, r.StartingRegister, r.BitPosition, r.NoOfBit));
            var hb = new B10VM.B10_Maddr("Q3.HB");
            Assert.Equal((7, 0, 8, true), (hb.StartingRegister, hb.BitPosition, hb.NoOfBit, hb.Valid));
            // A missing bit part, a wrong separator, an out-of-range field, an unknown letter and
            // a non-numeric register all fail validation.
            foreach (var bad in new[] { "R32", "R1:2", "R3.28:8", "X1", "Rx" })
                Assert.False(new B10VM.B10_Maddr(bad).Valid, bad);
        }

        [Fact]
        public void DimmerAddressesAndTimeWords()
        {
            var d = new B10VM.B10_RM2D_addr("Q3.HB");
            // The status, enable and done addresses come from swapping the type letter and suffix
            // of the level byte; LB gives the L forms, and Q4.LB is rejected.
            Assert.Equal(("R3.HB", "Q3.HEN", "R3.HDN"), (d.StatusAddr, d.EnbitAddr, d.DnBitAddr));
            Assert.Equal("R3.LDN", new B10VM.B10_RM2D_addr("Q3.LB").DnBitAddr);
            Assert.False(new B10VM.B10_RM2D_addr("Q4.LB").Valid);
            // Hours sit in the high byte and minutes in the low one: 3102 = 12 × 256 + 30, shown
            // as 12:30.
            Assert.Equal("12:30", new B10VM.B10_Time(3102).Display);
            Assert.Equal(3102 % 256, new B10VM.B10_Time(12, 30).Minute);
            // Index 70 maps to N18.6, and index 512 gives an empty string.
            Assert.Equal("N18.6", B10VM.FunBlock_storage.Get_addr(70));
            Assert.Equal("", B10VM.FunBlock_storage.Get_addr(512));
        }

        [Fact]
        public void AddrMapFollowsBusOrderAndResolvesAddresses()
        {
            var file = Path.GetTempFileName();
            // The file receives one line per map row plus one more, checked below.
            var map = new B10VM.AddrMap(Modules(), 2, 1, file);
            // B10A (bus 0) inputs first, then bus 2's relays as Q0..Q7, then bus 3's dimmer
            Assert.Equal("R0.0", map.Rows[0]["phyAddr"]);
            // Virtual Q0 is bus 2's first relay, Q2.0, so 0x0200; prefixed operands are written as
            // the plain one plus a flag: 0x80 for /, 0x20 for - and 0x40 for \.
            Assert.Equal(0x0200, new B10VM.VirAddr(map, "Q0").Operand);
            Assert.Equal(0x030F, new B10VM.VirAddr(map, "Q8").Operand);
            Assert.Equal(0x2000 + 0x80, new B10VM.VirAddr(map, "/R0").Operand);
            // 37 = 32 + 5, hence M1.5.
            Assert.Equal(0x4105, new B10VM.VirAddr(map, "M37").Operand);   // M1.5
            Assert.Equal(0xF81F, new B10VM.PhyAddr(map, "TM0.DN").Operand);
            // Surrounding spaces are trimmed.
            Assert.Equal(0x031F + 0x20, new B10VM.PhyAddr(map, " -Q3.HEN ").Operand);
            Assert.Equal(0x231F + 0x40, new B10VM.PhyAddr(map, @"\R3.HDN").Operand);
            // An empty address is just invalid, while a module or virtual number absent from the
            // map throws.
            Assert.False(new B10VM.PhyAddr(map, "").Valid);
            Assert.Throws<Exception>(() => new B10VM.PhyAddr(map, "Q9.0"));
            Assert.Throws<Exception>(() => new B10VM.VirAddr(map, "Q99"));
            Assert.Contains("DL_B10_ROC8 : <2> : <Q0> : <Q2.0> : <0200> : <positiveLogic>", map.DiagAddrMap);
            Assert.Equal(map.Rows.Count + 1, File.ReadAllLines(file).Length);
            File.Delete(file);
            Assert.True(B10VM.PhyAddr.IsDimmer_output_LevelAddr("q3.lb"));
            Assert.False(B10VM.PhyAddr.IsBitAddress("TS0.PRE"));
        }

        [Fact]
        public void G20xxTakesThirtyTwoVirtualNumbersInBothModels()
        {
            // G20xx on bus 1 takes 32 virtual numbers, so the dimmer on bus 3 starts at Q32 and no
            // name repeats.
            var t = Modules((1, "DL_G20xx"), (3, "DL_B10_RM2D"));
            foreach (DataTable map in new DataTable[] { new B10VM.AddrMap(t), new B1xVM.AddrMap(t) })
            {
                var names = map.AsEnumerable().Select(r => (string)r["virAddr"]).ToList();
                Assert.Equal(names.Count, names.Distinct().Count());
                Assert.Equal("Q1.8", map.Select("virAddr = 'Q8'").Single()["phyAddr"]);
                Assert.Equal("R1.8", map.Select("virAddr = 'R8'").Single()["phyAddr"]);
                Assert.Equal("Q3.LEN", map.Select("virAddr = 'Q32'").Single()["phyAddr"]);
            }
            Assert.Equal(0x0108, new B10VM.VirAddr(new B10VM.AddrMap(t), "Q8").Operand);
        }

        [Fact]
        public void OlderB1xModelMapsTheSameWay()
        {
            // The B1x map takes the same module list without a file and also puts B10A's inputs
            // first.
            var map = new B1xVM.AddrMap(Modules(), 1, 1);
            Assert.Equal("R0.0", map.Rows[0]["phyAddr"]);
            Assert.Equal("Q0", new DataView(map) { RowFilter = "phyAddr = 'Q2.0'" }[0]["virAddr"]);
            // 12293 is 0x3005, the same layout B10VM.Fun5Addr gives for r0.7.
            Assert.Equal(12293, B1xVM.Fun5Addr("r0.5"));
            Assert.Equal("N17.8", B1xVM.FunBlock_storage.Get_addr(40));
            Assert.Equal("Toggle-Master", B1xVM.FunTypeDesc(B1xVM.FunType.master_toggle_fun));
        }
    }
}
