/*
 * Checks the serial-to-Ethernet module code against UdpModule instances on loopback addresses: the
 * UDP client classes, the parsing of a search answer, and search plus reconfiguration through
 * UsrTcpServer. The first two tests send datagrams between loopback sockets and read what the
 * clients return, as hex. The setting test reads a fixed answer, changes two fields and compares
 * the command bytes. The search test starts two modules, finds them by MAC, moves one with
 * Config_B10 and searches again. UsrTcpServer.XDiscoveryAddr is static, so each setting it gets
 * stays in force for any test that searches afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using B10Device;
using RALVAVIK.Lib.Comm;
using RALVAVIK.Lib.Comm.Channel.Udp;
using RALVAVIK.Lib.Devices.UsrDevice;
using RALVAVIK.Lib.Net;
using Xunit;

namespace RALVAVIK.Tests
{
    /// <summary>
    /// Search and setup of the serial-to-Ethernet module against stand-in modules on loopback
    /// addresses; the probe goes to the loopback broadcast address. Fun.IsExist_UsrEP binds to the
    /// first 10/8 or 192.168/16 interface, which stubs/netsetup.sh gives the machine.
    /// </summary>
    [Collection("app")]
    public class UsrDeviceTests
    {
        /// <summary>
        /// Two MACs that differ only in the last byte; the search test picks each module out of the
        /// results by these.
        /// </summary>
        static readonly byte[] Mac1 = { 0x0A, 0x0B, 0x0C, 0x0D, 0x0E, 0x71 };
        static readonly byte[] Mac2 = { 0x0A, 0x0B, 0x0C, 0x0D, 0x0E, 0x72 };

        static UdpModule StartModule(byte[] xMac, string xAddress, string xSerial)
        {
            var m = new UdpModule(new B10Controller(new string[0]), xMac, IPAddress.Parse(xAddress), 0,
                                  IPAddress.Parse("127.0.0.1"), IPAddress.Parse("255.0.0.0"), xSerial);
            m.Start();
            return m;
        }

        /// <summary>
        /// SingleOrDefault gives null when no found device has the MAC and throws if two have it.
        /// </summary>
        static UsrSetting Found(UsrTcpServer xServer, byte[] xMac) =>
            xServer.XFoundDevices.SingleOrDefault(d => d.XMac.DataArray.SequenceEqual(xMac));

        /// <summary>
        /// Each datagram as hex, separated by spaces: datagrams 01 then 02 give "01 02", and an
        /// empty queue gives "".
        /// </summary>
        static string Heard(Queue<UdpPacket> xPackets) => string.Join(" ", xPackets.Select(p => p.Data.HexString));

        // Two receives time out, StopReceive follows, then two datagrams arrive: a receive after
        // them hears what the one loop took before it ended.
        static async Task<string> HeardAfterStop(UdpClient xSocket, Func<Task<Queue<UdpPacket>>> xReceive, Action xStop)
        {
            // Nothing has been sent yet, so both receives end on their timeout.
            await xReceive();
            await xReceive();
            xStop();
            // The sender binds its own loopback port; its two one-byte datagrams go to the
            // endpoint the socket under test is bound to.
            var peer = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            foreach (byte b in new byte[] { 1, 2 })
                await peer.SendAsync(new[] { b }, 1, (IPEndPoint)xSocket.Client.LocalEndPoint);
            // Lets both datagrams reach the socket before the last receive runs.
            await Task.Delay(100);
            peer.Close();
            return Heard(await xReceive());
        }

        [Fact]
        public async Task StopReceiveEndsTheOneReceiveLoopAtItsNextDatagram()
        {
            var c1 = new ClsUdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            var c2 = new ClsUdpClient2(new IPEndPoint(IPAddress.Loopback, 0));
            // Only "01": the second datagram is not in what the receive after the stop returns.
            // Both client classes must behave the same.
            Assert.Equal("01", await HeardAfterStop(c1.Client, () => c1.ReceiveAsync(100), c1.StopReceive));
            Assert.Equal("01", await HeardAfterStop(c2.Client, () => c2.ReceiveAsync(100), c2.StopReceive));
        }

        [Fact]
        public async Task OneMsgRepliesStayApartFromLaterDatagrams()
        {
            var c1 = new ClsUdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            var c2 = new ClsUdpClient2(new IPEndPoint(IPAddress.Loopback, 0));
            var peer = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            int port = ((IPEndPoint)peer.Client.LocalEndPoint).Port;
            // Echoes exactly two datagrams, one request from each client, back to the sender, then
            // ends.
            var echo = Task.Run(async () =>
            {
                for (int i = 0; i < 2; i++)
                {
                    var r = await peer.ReceiveAsync();
                    await peer.SendAsync(r.Buffer, r.Buffer.Length, r.RemoteEndPoint);
                }
            });
            var request = new ClsDataFrame(new byte[] { 1 });
            var replies1 = await c1.OneMsg_Async(request, "127.0.0.1", port, 200, 1);
            var replies2 = await c2.OneMsg_Async(request, "127.0.0.1", port, 200, 1);
            // Sent after each OneMsg_Async has returned; after the delay, the queues it returned
            // must still hold only the echoed 01.
            await peer.SendAsync(new byte[] { 9 }, 1, (IPEndPoint)c1.Client.Client.LocalEndPoint);
            await peer.SendAsync(new byte[] { 9 }, 1, (IPEndPoint)c2.Client.Client.LocalEndPoint);
            await Task.Delay(100);
            Assert.Equal(("01", "01"), (Heard(replies1), Heard(replies2)));
            peer.Close();
        }

        [Fact]
        public void ReadsAnAnswerAndBuildsTheSettingCommand()
        {
            byte[] answer = Convert.FromHexString(
                "001E59912120" + "21" + "1B080A0A" + "1027" + "58080A0A" + "901F" + "FE080A0A" + "03" + "00C201" + "07" + "000004" + "00FFFFFF");
            var s = new UsrSetting(answer);
            Assert.Equal(("001E59912120", 2, 1), (s.XMac.HexString, s.XMainVersion, s.XSubVerion));
            Assert.Equal(("10.10.8.27", 10000, "10.10.8.88", 8080), (s.XDestIP.ToString(), s.XDestPort, s.XUsrIP.ToString(), s.XUsrPort));
            Assert.Equal(("10.10.8.254", "255.255.255.0"), (s.XGateway.ToString(), s.XSubMask.ToString()));
            Assert.Equal((UsrSetting.Enum_WorkMode.TCP_server, UsrSetting.Enum_Speed.speed_115200), (s.XWorkMode, s.XSpeed));
            Assert.Equal((UsrSetting.Enum_Bits.bit_8, UsrSetting.Enum_StopBits.stopbit_2, UsrSetting.Enum_Parity.parity_none),
                         (s.XBits, s.XStopBit, s.XParity));
            Assert.Equal((0, 0, 4), (s.XID0, s.XID1, s.XID2));
            Assert.Equal("115200/8/none/2", s.SerialPortInfo);

            // Only the changed fields differ in SettingCmd: 4002 (0x0FA2) becomes "A20F" and the
            // serial-format byte goes from 07 to 1F. The command also has six bytes where the
            // answer's version byte was, and every other field as read.
            s.XParity = UsrSetting.Enum_Parity.parity_even;
            s.XUsrPort = 4002;
            Assert.Equal("001E59912120" + "313130343135" + "1B080A0A" + "1027" + "58080A0A" + "A20F" + "FE080A0A" + "03" + "00C201" + "1F" + "000004" + "00FFFFFF",
                         Convert.ToHexString(s.SettingCmd));
        }

        [Fact]
        public async System.Threading.Tasks.Task FindsTwoModulesAndConfigB10MovesOne()
        {
            // No module answers at this address, so the search finds none.
            UsrTcpServer.XDiscoveryAddr = "127.0.0.9";      // nothing there
            var server = new UsrTcpServer(null, false);
            Assert.Equal(0, await server.FindDevice());

            var m1 = StartModule(Mac1, "127.0.7.2", "115200,8N1");
            var m2 = StartModule(Mac2, "127.0.7.3", "9600,7E2");
            UsrTcpServer.XDiscoveryAddr = "127.255.255.255";
            // At least two, since any module running on the machine answers the loopback
            // broadcast.
            Assert.True(await server.FindDevice() >= 2);
            UsrSetting d1 = Found(server, Mac1), d2 = Found(server, Mac2);
            Assert.Equal(("127.0.7.2", m1.Port, "255.0.0.0"), (d1.XUsrIP.ToString(), d1.XUsrPort, d1.XSubMask.ToString()));
            Assert.Equal(("127.0.7.3", m2.Port, "9600/7/even/2"), (d2.XUsrIP.ToString(), d2.XUsrPort, d2.SerialPortInfo));

            var l = new TcpListener(IPAddress.Parse("127.0.7.4"), 0);
            l.Start();
            int newPort = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            // The MAC picks out d1's module; the gateway argument is null.
            await server.Config_B10(d1.XMac, new IPAddressX("127.0.0.1"), 4002, new IPAddressX("127.0.7.4"), newPort,
                                   null, new IPAddressX("255.255.255.0"));

            // A new search must show d1 with the new address, port and mask and its serial format
            // unchanged, and the second module still at its address.
            await server.FindDevice();
            d1 = Found(server, Mac1);
            Assert.Equal(("127.0.7.4", newPort, "10.10.8.88", "255.255.255.0"),
                         (d1.XUsrIP.ToString(), d1.XUsrPort, d1.XGateway.ToString(), d1.XSubMask.ToString()));
            Assert.Equal("115200/8/none/2", d1.SerialPortInfo);
            Assert.Equal("127.0.7.3", Found(server, Mac2).XUsrIP.ToString());
            // Fun.IsExist_UsrEP must find the Mac1 module at its new endpoint.
            Assert.True(await Fun.IsExist_UsrEP(Mac1, "127.0.7.4", newPort));
            server.Close();
            m1.Stop();
            m2.Stop();
        }
    }
}
