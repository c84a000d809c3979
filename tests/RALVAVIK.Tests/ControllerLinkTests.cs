/*
 * Drives the controller link end to end and layer by layer. A B10Controller is served over
 * loopback TCP by TcpModule, and a Single_B10_Network polls it and delivers queued commands. The
 * error counter, ring buffer, reply skimming, TCP channel and TCP client are also checked alone.
 * Background progress is observed by polling a condition with WaitUntil. Tests that start polling
 * pause it and stop the device at the end.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using B10Device;
using RALVAVIK.Lib.Comm;
using RALVAVIK.Lib.Comm.Channel;
using RALVAVIK.Lib.Comm.Channel.TCP;
using RALVAVIK.Lib.Comm.Modbus;
using RALVAVIK.Lib.Devices;
using RALVAVIK.Lib.Devices.B10;
using Xunit;

namespace RALVAVIK.Tests
{
    public class ControllerLinkTests
    {
        /// <summary>
        /// Checks the condition every 50 ms and gives up after 15 seconds, returning false so the
        /// caller's Assert.True fails instead of the test hanging; a condition already true returns
        /// at once.
        /// </summary>
        static bool WaitUntil(Func<bool> xDone)
        {
            var sw = Stopwatch.StartNew();
            while (!xDone())
            {
                if (sw.Elapsed > TimeSpan.FromSeconds(15)) return false;
                Thread.Sleep(50);
            }
            return true;
        }

        /// <summary>
        /// Port 0 lets the OS choose a free loopback port; callers read it back from device.Port.
        /// </summary>
        static TcpModule StartDevice(B10Controller xB10)
        {
            var device = new TcpModule(xB10, IPAddress.Loopback, 0);
            device.Start();
            return device;
        }

        /// <summary>
        /// Binds port 0, reads the port the OS picked and releases it at once, giving an address
        /// where nothing listens for a test that needs refused connects.
        /// </summary>
        internal static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>
        /// Reads one bit from the network's local register image, not from the device, so it shows
        /// only what polling has fetched.
        /// </summary>
        static int Bit(Single_B10_Network xNet, string xAddr) =>
            xNet.B10A.Registers.ReadData(new B10VM.B10_Maddr(xAddr));

        [Fact]
        public void PollFillsRegistersAndAQueuedPressReachesTheDevice()
        {
            // This single program line is what makes Q1.0 follow R0.0 in the assertion after the
            // press.
            var b10 = new B10Controller(new[] { "R0.0=Q1.0" });
            // A distinctive value lets the test tell a finished poll from the initial zeroed
            // registers.
            b10.Registers.HReg[6] = 0x12AB;
            var device = StartDevice(b10);
            var net = new Single_B10_Network("127.0.0.1", device.Port);

            // Waits for a poll to copy the value into the network's image; Q1.0 is still 0 because
            // nothing has pressed R0.0.
            Assert.True(WaitUntil(() => net.B10A.Registers.HReg[6] == 0x12AB));
            Assert.Equal(0, Bit(net, "Q1.0"));

            // A function 05 write to unit 1 at the coil address Fun5Addr gives for R0.0, queued as
            // a raw frame for the network to deliver itself.
            var press = new Modbus_dataFrame();
            press.Modbus_fun05_cmd(1, (int)B10VM.Fun5Addr("R0.0"), 1);
            net.AppendCmd(press.DataFrame);

            // Both bits must change in the polled image, which proves a poll ran after the device
            // applied the press.
            Assert.True(WaitUntil(() => Bit(net, "Q1.0") == 1 && Bit(net, "R0.0") == 1));
            Assert.Equal(ChannelStatus.connected, net.XChannelStatus);
            Assert.False(net.XErrorCount.XDisconnected);
            net.PausePolling();
            device.Stop();
        }

        [Fact]
        public void LinkGoesDisconnectedWithNothingListeningAndRecoversAtTheNewPort()
        {
            // Nothing listens on this port, so every open attempt fails.
            var net = new Single_B10_Network("127.0.0.1", FreePort());
            Assert.True(WaitUntil(() => net.XErrorCount.XDisconnected && net.XErrorCount.XNewRemoteFailed));
            // More than three open errors agrees with the counter test below, where three errors
            // after a switch leave the flags clear and the fourth sets them.
            Assert.True(net.XErrorCount.TotalOpenChannelError > 3);
            Assert.Equal(0, net.XErrorCount.TotalOKMsg);

            var device = StartDevice(new B10Controller(new string[0]));
            net.XRemoteAddr = "127.0.0.1";
            net.XRemotePort = device.Port;
            // Setting the remote counts as a switch, so XNewRemoteFailed clears at once, before
            // any connect; XDisconnected stays set until a reply arrives.
            Assert.False(net.XErrorCount.XNewRemoteFailed);

            Assert.True(WaitUntil(() => !net.XErrorCount.XDisconnected));
            Assert.True(net.B10A.Registers.DataReady);
            Assert.Equal(ChannelStatus.connected, net.XChannelStatus);
            net.PausePolling();
            device.Stop();
        }

        [Fact]
        public void ErrorCountsCountPerCodeAndAReplyEndsTheRun()
        {
            var c = new CommErrorCounts();
            c.XUpdate(0);                   // a step done is no message
            // Six negative codes give six error messages spread over five totals, one of which
            // takes two codes.
            foreach (int code in new[] { -1, -2, -5, -3, -4, -6 }) c.XUpdate(code);
            Assert.Equal((6, 6, 0), (c.TotalMsg, c.TotalErrorMsg, c.TotalOKMsg));
            Assert.Equal((1, 2, 1, 1, 1), (c.TotalCloseChannelError, c.TotalOpenChannelError,
                c.TotalSendError, c.TotalReceiveError, c.TotalOtherError));
            // ErrorMsg is the current run of consecutive errors, apart from the running totals.
            Assert.Equal(6, c.ErrorMsg);
            Assert.True(c.XDisconnected && c.XNewRemoteFailed);

            // A positive result, here 69 bytes, is one OK message, resets the run to 0 and clears
            // XDisconnected.
            c.XUpdate(69);
            Assert.Equal((0, 1, 7), (c.ErrorMsg, c.TotalOKMsg, c.TotalMsg));
            Assert.False(c.XDisconnected);
            Assert.True(c.XNewRemoteFailed);    // errors since the switch stay counted

            // SwitchRemote starts a fresh count, so three errors set neither flag and the fourth
            // sets both.
            c.SwitchRemote();
            for (int i = 0; i < 3; i++) c.XUpdate(-4);
            Assert.False(c.XDisconnected || c.XNewRemoteFailed);
            c.XUpdate(-4);
            Assert.True(c.XDisconnected && c.XNewRemoteFailed);
            Assert.Equal(4, c.ErrorMsgAfterSwitchRemote);
        }

        [Fact]
        public void RingBufferWrapsPeeksSkipsReadsAndDropsTheOldestWhenFull()
        {
            // With capacity 8, appending 6 bytes and skipping 4 leaves 5 and 6, so the next 5
            // bytes wrap past the array end: 2 + 5 = 7 held, Peek(0) is 5 and Peek(6) is 11.
            var buf = new ClsRoundRibbonBuffer(8);
            buf.Append(new ClsDataFrame(new byte[] { 1, 2, 3, 4, 5, 6 }));
            buf.Skip(4);
            buf.Append(new ClsDataFrame(new byte[] { 7, 8, 9, 10, 11 }));   // wraps round
            Assert.Equal(7, buf.Length);
            Assert.Equal((5, 11), (buf.Peek(0), buf.Peek(6)));

            var f = new ClsDataFrame(16);
            // Peek copies three bytes without consuming them, so Length stays 7; Read copies four
            // and removes them, leaving 9, 10 and 11.
            buf.Peek(f, 3);
            Assert.Equal(new byte[] { 5, 6, 7 }, f.DataArray);
            Assert.Equal(7, buf.Length);
            buf.Read(f, 4);
            Assert.Equal(new byte[] { 5, 6, 7, 8 }, f.DataArray);
            Assert.Equal((3, 9), (buf.Length, buf.Peek(0)));

            // Three held plus six appended is 9, one over capacity, so the oldest byte, 9, is
            // dropped and 10 comes first.
            buf.Append(new ClsDataFrame(new byte[] { 12, 13, 14, 15, 16, 17 }));
            Assert.Equal((8, 10), (buf.Length, buf.Peek(0)));
            // Index 8 is past the 8 held bytes and throws.
            Assert.Throws<IndexOutOfRangeException>(() => buf.Peek(8));
        }

        [Fact]
        public void SkimMessageSkipsGarbageWaitsForASplitReplyAndPassesABadCrc()
        {
            var channel = new TCP_Channel("127.0.0.1", FreePort());
            // The first poll command of a B10A at unit 1 is the request the reply is matched
            // against.
            ClsDataFrame tx = new DL_B10A(1).Polling_cmd()[0];
            // 67 bytes hold unit 1, function 3, a byte count of 64 and one marked data byte;
            // Add_crc appends two CRC bytes, making 3 + 64 + 2 = 69.
            var reply = new ClsDataFrame(new byte[69], 67);
            reply.Frame[0] = 1; reply.Frame[1] = 3; reply.Frame[2] = 64; reply.Frame[10] = 0x5A;
            reply.Add_crc();
            var buf = new ClsRoundRibbonBuffer(512);
            var rx = new ClsDataFrame(256);

            // Three junk bytes shaped like a header come first, then only 30 of the 69 reply
            // bytes, so SkimMessage drops the junk, finds the reply incomplete and returns -1 with
            // rx empty.
            buf.Append(new ClsDataFrame(new byte[] { 0x01, 0x03, 0x99 }));
            buf.Append(new ClsDataFrame(reply.Frame, 0, 30));
            Assert.Equal(-1, channel.SkimMessage(buf, tx, rx));
            Assert.Equal(0, rx.Length);
            // The other 39 bytes complete the reply: all 69 are returned and the buffer is
            // emptied.
            buf.Append(new ClsDataFrame(reply.Frame, 30, 39));
            Assert.Equal(69, channel.SkimMessage(buf, tx, rx));
            Assert.Equal(reply.DataArray, rx.DataArray);
            Assert.Equal(0, buf.Length);

            var bad = new ClsDataFrame(reply.DataArray);
            // Flipping one data bit breaks the CRC, so SkimMessage passes over this copy and
            // returns the intact reply queued after it.
            bad.Frame[10] ^= 1;
            buf.Append(bad);
            buf.Append(reply);
            Assert.Equal(69, channel.SkimMessage(buf, tx, rx));
            Assert.Equal(reply.DataArray, rx.DataArray);
        }

        [Fact]
        public async Task ASplitReplyAndOneAfterAnUnansweredRequestReachTheReceive()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var channel = new TCP_Channel("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
            TcpClient link = null;
            while (listener.Pending()) link = listener.AcceptTcpClient();  // the last connect stays
            var stream = link.GetStream();
            ClsDataFrame tx = new DL_B10A(1).Polling_cmd()[0];
            var reply = new ClsDataFrame(new byte[69], 67);
            reply.Frame[0] = 1; reply.Frame[1] = 3; reply.Frame[2] = 64; reply.Frame[10] = 0x5A;
            reply.Add_crc();
            var rx = new ClsDataFrame(256);
            var request = new byte[8];

            // The device answers the first request in two pieces 300 ms apart, ignores the second
            // and answers the third whole, so the calls below see a split reply, a -4 and a normal
            // reply.
            var device = Task.Run(() =>
            {
                stream.ReadExactly(request);
                stream.Write(reply.Frame, 0, 30);
                Thread.Sleep(300);
                stream.Write(reply.Frame, 30, 39);
                stream.ReadExactly(request);       // left unanswered
                stream.ReadExactly(request);
                stream.Write(reply.Frame, 0, 69);
            });
            Assert.Equal(69, channel.SendReceive_OneMessage(tx, rx));
            Assert.Equal(reply.DataArray, rx.DataArray);
            Assert.Equal(-4, channel.SendReceive_OneMessage(tx, rx));
            // After the unanswered request, the next call still gets exactly one 69-byte reply.
            Assert.Equal(69, channel.SendReceive_OneMessage(tx, rx));
            Assert.Equal(reply.DataArray, rx.DataArray);
            await device;
            listener.Stop();
        }

        [Fact]
        public async Task AReceiveAfterATimeoutGetsTheLateBytes()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var client = new ClsTCPClient("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
            // OpenChannelAsync returns 0 on a successful connect.
            Assert.Equal(0, await client.OpenChannelAsync());
            var stream = listener.AcceptTcpClient().GetStream();
            var rx = new ClsDataFrame(256);

            // With nothing sent the call returns -4, yet bytes written afterwards come back from
            // the next call, so a timed-out client stays usable.
            Assert.Equal(-4, await client.ReceiveAsync(rx, 8, 1));
            stream.Write(new byte[] { 1, 5, 48, 0, 0, 1, 3, 10 });
            Assert.Equal(8, await client.ReceiveAsync(rx, 8, 1));
            Assert.Equal(new byte[] { 1, 5, 48, 0, 0, 1, 3, 10 }, rx.DataArray);
            client.Dispose();
            listener.Stop();
        }

        [Fact]
        public void AnExceptionReplyIsAReceiveFailure()
        {
            var device = StartDevice(new B10Controller(new string[0]));
            var channel = new TCP_Channel("127.0.0.1", device.Port);
            // Reading 10 registers from 60 draws a Modbus exception reply from the device, which
            // the channel reports as -4, the same code as no reply.
            ClsDataFrame tx = Modbus_dataFrame.Make_fun03_cmd(1, 60, 10);   // past the device's registers
            Assert.Equal(-4, channel.SendReceive_OneMessage(tx, new ClsDataFrame(256)));
            device.Stop();
        }
    }
}
