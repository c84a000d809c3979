/*
 * Checks the Modbus RTU frames built for unit 1 of a B10A device, each ending in two CRC bytes,
 * and the decoding of a poll reply. The reply is built by hand and its registers are read back
 * through B10 address names.
 */
using RALVAVIK.Lib.Comm;
using RALVAVIK.Lib.Comm.Modbus;
using RALVAVIK.Lib.Devices;
using RALVAVIK.Lib.Devices.B10;
using RALVAVIK.Lib.Devices.B12;
using Xunit;

namespace RALVAVIK.Tests
{
    public class ModbusFrameTests
    {
        [Fact]
        public void PollPressAndDimmerFramesCarryTheModbusCrc()
        {
            // Unit 1, function 03, start 0, 0x20 = 32 registers. The reply is 3 header bytes, 64
            // data bytes and 2 CRC bytes, 69 in all.
            var poll = new DL_B10A(1).Polling_cmd()[0];
            Assert.Equal("010300000020 4412".Replace(" ", ""), poll.HexString);
            Assert.Equal(69, poll.Expected_reply_length);

            var press = new Modbus_dataFrame();
            press.Modbus_fun05_cmd(1, (int)B10VM.Fun5Addr("R0.0"), 1);
            Assert.Equal("0105300000010" + "30A", press.DataFrame.HexString);

            var dimmer = new Modbus_dataFrame();
            dimmer.Modbus_fun10_cmd(1, 6, 0x80);
            // Function 0x10 writes one register (2 bytes) at 6 with the value 0x0080. Byte 8 is
            // 0x80, and flipping one of its bits breaks the CRC check.
            Assert.Equal("01100006000102008" + "0A796", dimmer.DataFrame.HexString);
            Assert.True(dimmer.Modbus_checkCRC());
            dimmer.DataFrame.Frame[8] ^= 1;
            Assert.False(dimmer.Modbus_checkCRC());
        }

        [Fact]
        public void PollReplyIsStoredAndReadBackThroughB10Addresses()
        {
            var b10 = new DL_B10A(1);
            var tx = b10.Polling_cmd()[0];
            var rx = new ClsDataFrame(new byte[69]);
            rx.Frame[0] = 1; rx.Frame[1] = 3; rx.Frame[2] = 64;
            // register 2 (Q1) = 0x0001, register 6 (Q3) = 0x12AB, register 16 (R0) = 0x0004
            rx.Frame[3 + 2 * 2 + 1] = 0x01;
            rx.Frame[3 + 6 * 2] = 0x12; rx.Frame[3 + 6 * 2 + 1] = 0xAB;
            rx.Frame[3 + 16 * 2 + 1] = 0x04;
            // Length 67 leaves out the CRC, which Add_crc appends to make the 69 bytes.
            rx.Length = 67;
            rx.Add_crc();

            b10.ProcessReply(tx, rx);

            Assert.Equal(1, b10.Registers.ReadData(new B10_Maddr("Q1.0"), Modbus_device.ReadActionType.none));
            // R0 = 0x0004 has only bit 2 set, and Q3.LB reads the low byte 0xAB of 0x12AB.
            Assert.Equal(1, b10.Registers.ReadData(new B10_Maddr("R0.2")));
            Assert.Equal(0, b10.Registers.ReadData(new B10_Maddr("R0.1")));
            Assert.Equal(0xAB, b10.Registers.ReadData(new B10_Maddr("Q3.LB")));
        }
    }
}
