/*
 * Checks the device layer: product lookups, device-info decoding, the Modbus frames each device
 * class builds, the settings tables, and simulated slaves with the Bxn send queue. Most frames are
 * compared by their leading hex digits, which are station, function, start address and count. This
 * leaves out the trailing CRC. The slave tests feed replies back into a device object or a second
 * listener, so the order in which command and reply frames arrive is part of what is checked.
 */
using System.Linq;
using Lib.Comm.Modbus.Bxn;
using RALVAVIK.Lib.Comm;
using RALVAVIK.Lib.Comm.Modbus;
using RALVAVIK.Lib.Comm.Modbus.Bxn;
using Modbus_Functions = RALVAVIK.Lib.Comm.Modbus.Modbus_Functions;
using RALVAVIK.Lib.Devices;
using Xunit;

namespace RALVAVIK.Tests
{
    public class LibDeviceTests
    {
        [Fact]
        public void ProductsResolveCategoryAndIdToTypes()
        {
            var rm2d = new TJ_productInfo(2, 7, 0x0201, 300);
            Assert.Equal(TJ_products.S_types.DL_B10_RM2D, rm2d.SpecificTYpe);
            Assert.Equal(TJ_products.C_types.B10_device, rm2d.CategoryType);
            Assert.Equal("B10_System", rm2d.CategoryDesc);
            // (1, 7) is two products told apart by the build number
            var b31l = new TJ_productInfo(1, 7, 0, 51);
            Assert.Equal((TJ_products.S_types.DL_B31L, TJ_products.C_types.B3x_FCU, "DORLABEX-B31L"), (b31l.SpecificTYpe, b31l.CategoryType, b31l.ProductDesc));
            // Build 52 instead of 51 selects DL_TA; an unknown category and id pair gives unknown.
            Assert.Equal(TJ_products.S_types.DL_TA, new TJ_productInfo(1, 7, 0, 52).SpecificTYpe);
            Assert.Equal(TJ_products.S_types.unknown, new TJ_productInfo(9, 9, 0, 0).SpecificTYpe);
            Assert.Equal(14, new TJ_products().Get_productID(TJ_products.S_types.DL_B12_RM2D, out int cat));
            Assert.Equal(2, cat);
        }

        [Fact]
        public void DeviceInfoFrameDecodesProductPortsAndFirmware()
        {
            var f = new byte[35];
            f[0] = 5; f[1] = 3; f[3] = 1; f[4] = 4;       // station 5, B32C
            // Bytes 33 and 34 form the build number high byte first: 0x01 * 256 + 0x2C = 300.
            f[5] = 2; f[6] = 1; f[33] = 0x01; f[34] = 0x2C; // V2.1.300
            f[10] = 0xA2; f[16] = 0x04; f[12] = 9; f[14] = 7;
            var info = new TJ_DeviceInfo(new ClsDataFrame(f).HexSpaceString);
            // Info joins product, both port settings with their stations, and firmware into one
            // line split by ' || ' and ending in a comma.
            Assert.Equal("DORLABEX-B32C, DL_B32C  || COM0: 9600/8/E/2, #5  || COM1: 19200/8/N/1, TD: #7, FCU: #9 || firmware: V2.1.300,", info.Info);

            var withDesc = new TJ_DeviceInfo(new ClsDataFrame(f).HexSpaceString + ",01 03 04 46 57 31 00 41");
            Assert.Equal("FW1", withDesc.ExtDesc);
            Assert.EndsWith("firmware file: FW1.hex", withDesc.Info);
        }

        [Fact]
        public void DeviceClassesBuildTheirPollAndConfigFrames()
        {
            // the named-argument constructors reach DL_B3x with the right register layout
            var tcx = new DL_TCx(3).Polling_cmd();
            // Station 3 reads 0x33 = 51 registers from 0x0100 = 256 with function 3.
            Assert.Equal("030301000033", tcx.Single().HexString.Substring(0, 12));
            var b31k = new DL_B31K(4);
            // 48 data registers from 1024 + 16 in frames of 32, then 16 registers from 128
            Assert.Equal(new[] { "040304100020", "040304300010", "040300800010" }, b31k.Polling_cmd().Select(x => x.HexString.Substring(0, 12)));
            Assert.Equal(3, new DL_G20xx(6).Polling_cmd().Count);
            Assert.Equal(3, new DL_B10_RM2D(7).Polling_cmd().Count);
            Assert.Equal("080300000008", new DL_MG(8).Polling_cmd()[0].HexString.Substring(0, 12));

            var b32 = new DL_B32A(2);
            // HReg 263 to 269 hold seconds, minutes, hours, weekday, day, month and year, which
            // RtcString prints in reverse order; weekday 2 prints as Tuesday.
            b32.Registers.HReg[263] = 5; b32.Registers.HReg[264] = 4; b32.Registers.HReg[265] = 13;
            b32.Registers.HReg[266] = 2; b32.Registers.HReg[267] = 15; b32.Registers.HReg[268] = 3; b32.Registers.HReg[269] = 2024;
            Assert.Equal("2024-03-15-13:04:05 Tuesday", b32.RtcString);
            // Write_rtc writes those registers back with function 16: start 0x0107 = 263, 7
            // registers, 0x0E = 14 data bytes.
            Assert.Equal("0210010700070E", b32.Write_rtc().HexString.Substring(0, 14));
            // Frame[5] is the low byte of each function-16 register count, so the config goes out
            // in blocks of 16, 32, 32 and 16 registers; DL_TA1 has none and returns null.
            Assert.Equal(new byte[] { 16, 32, 32, 16 }, b32.Write_config().Select(x => x.Frame[5]));
            Assert.Null(new DL_TA1(1).Write_config());
            var b31a = new DL_B31A(1);
            // B31A writes two zero registers from 0x0105 = 261 and reads the same two back last;
            // its last poll uses function 4 for 15 input registers from 0x13 = 19.
            Assert.Equal("0110010500020400000000", b31a.Write_config()[0].HexString.Substring(0, 22));
            Assert.Equal("010301050002", b31a.Read_config().Last().HexString.Substring(0, 12));
            Assert.Equal("01040013000F", b31a.Polling_cmd().Last().HexString.Substring(0, 12));

            var code = new ClsDataFrame_integer("FFF000010002", 16);
            var cfg = new DL_B10A(1).Write_config_file(code);
            // The last four hex digits of each frame, its CRC, are cut off. Register 0x0800 is set
            // to FFFF first and FFF1 last, and the code's words 0001 and 0002 are written at
            // 0x0801 in between.
            Assert.Equal(new[] { "01100800000102FFFF", "01100801000204000100" + "02", "01100800000102FFF1" },
                cfg.Select(m => m.DataFrame.HexString.Substring(0, m.DataFrame.Length * 2 - 4)));
        }

        [Fact]
        public void SettingTablesComposeTheComByte()
        {
            string Value(string table, string display) =>
                Dravera_datatable.GetTableByNeme(table).Select($"xDisplay = '{display}'")[0]["xValue"].ToString();
            // Speed, parity and stop-bit values are separate bit fields OR-ed into one com byte.
            int b = int.Parse(Value("Table_RS485_Speed", "9600")) | int.Parse(Value("Table_RS485_parity", "even"))
                    | int.Parse(Value("Table_RS485_stopbit", "2"));
            Assert.Equal("9600/8/E/2", new ClsComByte(b).ComPortInfo_shortForm);
            Assert.Equal(36, Dravera_datatable.Table_presetTemp_F().Rows.Count);
        }

        /// <summary>
        /// Hands the slave a copy, so the frame built by the test stays as it was whatever
        /// ProcessCmd does with its input.
        /// </summary>
        static Slave_reply Send(Modbus_device_slave slave, ClsDataFrame fr) => slave.ProcessCmd(fr.ObjectCopy());

        [Fact]
        public void SlaveAnswersPollsAsTheDeviceWould()
        {
            var slave = new Modbus_device_slave(7, 1024);
            slave.HReg[2] = 0x1234; slave.IReg[513] = 0xABCD;
            var master = new DL_B10_RM2D(7);
            foreach (var poll in master.Polling_cmd())
            {
                var reply = Send(slave, poll);
                Assert.Equal(Slave_result_enum.Valid, reply.Result);
                master.ProcessReply(poll, reply.ReplyData);
            }
            Assert.Equal(0xABCD, master.Registers.IReg[513]);
            var b10 = new DL_B10A(7);
            b10.ProcessReply(b10.Polling_cmd()[0], Send(slave, b10.Polling_cmd()[0]).ReplyData);
            Assert.Equal(0x1234, b10.Registers.HReg[2]);

            Assert.Equal(Slave_result_enum.Invalid, Send(slave, new DL_B10A(8).Polling_cmd()[0]).Result);
            // 100 registers from 1000 would run past the 1024 the slave was built with, so the
            // read is Invalid.
            var tooMany = new Modbus_dataFrame(); tooMany.Modbus_fun03_cmd(7, 1000, 100);
            Assert.Equal(Slave_result_enum.Invalid, Send(slave, tooMany.DataFrame).Result);

            // as a monitor it stores the registers of a reply it overhears
            var monitor = new Modbus_device_slave(7, 1024);
            var rd = new Modbus_dataFrame(); rd.Modbus_fun04_cmd(7, 512, 3);
            // Order matters: the monitor first sees the read of 3 input registers from 512, then
            // the reply, whose values it stores at 512 to 514.
            Send(monitor, rd.DataFrame);
            Send(monitor, Send(slave, rd.DataFrame).ReplyData);
            Assert.Equal(0xABCD, monitor.IReg[513]);
        }

        [Fact]
        public void SlaveWritesRegistersAndEchoes()
        {
            var slave = new Modbus_device_slave(7, 64);
            var w6 = new Modbus_dataFrame(); w6.Modbus_fun06_cmd(7, 3, 0x55);
            var r6 = Send(slave, w6.DataFrame);
            // the echo that follows a write is its reply, not a new command to answer
            var echo6 = Send(slave, r6.ReplyData);
            // Fed its own reply back, the slave records Fun_6_reply and answers nothing.
            Assert.Equal((Modbus_Functions.Fun_6_reply, 0), (echo6.LastFunction, echo6.ReplyData.Length));
            var w16 = new Modbus_dataFrame(); w16.Modbus_fun10_cmd(7, 10, new ClsDataFrame_integer("00010002", 16));
            var r16 = Send(slave, w16.DataFrame);
            // Function 16 put 1 and 2 at HReg 10 and 11, next to the 0x55 written to HReg 3.
            Assert.Equal(new[] { 0x55, 1, 2 }, new[] { slave.HReg[3], slave.HReg[10], slave.HReg[11] });
            Assert.True(new Modbus_dataFrame { DataFrame = r6.ReplyData }.Modbus_validReply(w6));
            Assert.True(new Modbus_dataFrame { DataFrame = r16.ReplyData }.Modbus_validReply(w16));
            Assert.Equal(w16.DataFrame.HexString, r16.SupplyData.HexString);
            // h20.3 addresses bit 3 of HReg 20, so setting it reads back as 2^3 = 8; an unknown
            // prefix such as x reads as null.
            Assert.True(slave.WriteRegister("h20.3", 1));
            Assert.Equal(8, slave.ReadRegister("h20"));
            Assert.Null(slave.ReadRegister("x1"));
        }

        [Fact]
        public void BxnMessagesEnableAndWriteTheSlave()
        {
            var slave = new Modbus_device_slave(7, 64) { SlaveType = DeviceRole_enum.Bxn_dest_simulation };
            var write = new BxnMsg();
            // Carries the words 0xAA and 0xBB that end up in HReg 4 and 5 once the slave accepts
            // it.
            write.Subfun10_cmd(7, 3, 7, 4, new ClsDataFrame_integer("00AA00BB", 16));
            Assert.Equal(Slave_result_enum.Invalid, Send(slave, write.DataFrame).Result); // not in Bxn mode yet

            var enable = new BxnMsg();
            enable.Subfun_01_enableBxnMsg(7, 3, 7);
            var ack = Send(slave, enable.DataFrame);
            Assert.Equal(Modbus_Functions.Fun_67_EnableBxn_cmd, ack.LastFunction);
            // The enable is answered even though IsBxnMode is only set afterwards.
            Assert.Equal("03440700", ack.ReplyData.HexString.Substring(0, 8));

            slave.IsBxnMode = true;
            var r = Send(slave, write.DataFrame);
            Assert.Equal(Modbus_Functions.Fun_67_16_cmd, r.LastFunction);
            Assert.Equal(new[] { 0xAA, 0xBB }, new[] { slave.HReg[4], slave.HReg[5] });
            // The reply carries a valid CRC, and Valid_stdMsg does not accept the Bxn write as a
            // standard message.
            Assert.True(ClsCRC.Ck_crc(r.ReplyData));
            Assert.False(slave.Valid_stdMsg(write.DataFrame));

            var v5 = new BxnMsgV5();
            Assert.Equal(20, v5.Subfun03_cmd(new Lib.Devices.B12.SID { Value = 7 }, new Lib.Devices.B12.SID { Value = 3 }, 16, 4));
            Assert.Equal("00000743000003000300100004", v5.HexString.Substring(0, 26));
            Assert.True(BxnMsgV5.IsBxnMsg(v5) && ClsCRC.Ck_crc(v5));
        }

        [Fact]
        public void BxnDeviceAndSendQueueRelayAndRetry()
        {
            var queue = new BxnSendQueue(2, 10, 2, 0);
            var dev = new Bxn_devices(7, 64, 16, queue) { DeviceRole = DeviceRole_enum.Bxn_dest_simulation };
            var coil = new Modbus_dataFrame(); coil.Modbus_fun05_cmd(7, 3, 0xFF00);
            Assert.Equal(coil.DataFrame.HexString, dev.ProcessCmd(coil.DataFrame).ReplyData.HexString);
            Assert.Equal(1, dev.Coil[3]);
            Assert.Same(queue, dev.SendMsgQueue);

            var msg = new BxnMsg(); msg.Subfun10_cmd(7, 3, 7, 1, 0x77);
            // AppendMsg returns 0 for an accepted message; only two fit, so the third is counted
            // as rejected for station 7.
            Assert.Equal(0, queue.AppendMsg(msg.DataFrame));
            queue.AppendMsg(msg.DataFrame);
            queue.AppendMsg(msg.DataFrame);                      // over the queue size
            Assert.Equal(1, queue.MsgCnts.MsgCnt_1_array[7].RejectMsg);
            ClsDataFrame sent;
            int sends = 0;
            // The loop ends only when NextMsg returns null and Count is 0, so a null while
            // messages still wait does not stop it.
            while ((sent = queue.NextMsg()) != null || queue.Count > 0)
                if (sent != null) { sends++; dev.ProcessCmd(sent); }
            Assert.Equal(4, sends);                              // each message goes out twice, then fails
            // dev's replies are never handed to the queue, and both messages end as failed
            // although the write still reached HReg 1.
            Assert.Equal(2, queue.MsgCnts.MsgCnt_1_array[7].FailMsg);
            Assert.Equal(0x77, dev.HReg[1]);
        }

        [Fact]
        public void BxnDeviceTakesTheFrameAfterACommandAsItsReply()
        {
            // the echo that follows a write is its reply, not a new command to answer
            var dev = new Bxn_devices(7, 64, 16, null) { DeviceRole = DeviceRole_enum.Bxn_dest_simulation };
            var coil = new Modbus_dataFrame(); coil.Modbus_fun05_cmd(7, 3, 0xFF00);
            var echo5 = dev.ProcessCmd(dev.ProcessCmd(coil.DataFrame).ReplyData);
            Assert.Equal((Modbus_Functions.Fun_5_reply, 0), (echo5.LastFunction, echo5.ReplyData.Length));
            var w6 = new Modbus_dataFrame(); w6.Modbus_fun06_cmd(7, 2, 0x55);
            var echo6 = dev.ProcessCmd(dev.ProcessCmd(w6.DataFrame).ReplyData);
            Assert.Equal((Modbus_Functions.Fun_6_reply, 0), (echo6.LastFunction, echo6.ReplyData.Length));
            Assert.Equal((1, 0x55), (dev.Coil[3], dev.HReg[2]));

            // a monitor takes from a coil read reply only the coils the read asked for
            var monitor = new Bxn_devices(7, 64, 16, null);
            monitor.Coil[3] = 1;
            // Station 7 is asked for 3 coils from address 0. The answer's data byte 5 is binary
            // 101, so coils 0 to 2 become 1, 0, 1, while preset coil 3 keeps its 1.
            var read = new ClsDataFrame(new byte[] { 7, 1, 0, 0, 0, 3, 0, 0 }, 6); read.Add_crc();
            var answer = new ClsDataFrame(new byte[] { 7, 1, 1, 5, 0, 0 }, 4); answer.Add_crc();
            monitor.ProcessCmd(read);
            monitor.ProcessCmd(answer);
            Assert.Equal(new[] { 1, 0, 1, 1 }, monitor.Coil.Take(4));
        }
    }
}
