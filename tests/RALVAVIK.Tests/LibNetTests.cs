/*
 * Checks the network helpers: the IPAddressX address rules, the NetInfo interface list on whatever
 * machine runs the tests, host-name resolution, and a UDP request and reply over loopback. The
 * interface checks loop over what NetInfo found, so they hold whether it finds none, one or
 * several interfaces.
 */
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using RALVAVIK.Lib.Comm;
using RALVAVIK.Lib.Comm.Channel.Udp;
using RALVAVIK.Lib.Net;
using Xunit;

namespace RALVAVIK.Tests
{
    public class LibNetTests
    {
        [Fact]
        public void AddressRulesPickWorkableIntranetAddresses()
        {
            Assert.True(new IPAddressX("192.168.3.20").IsIPv4Workable);
            Assert.True(new IPAddressX("10.1.2.3").IsIPv4Workable);
            // Of the private ranges only two are accepted here, and loopback is rejected.
            Assert.False(new IPAddressX("172.16.0.1").IsIPv4Workable);
            Assert.False(new IPAddressX("192.168.56.2").IsIPv4Workable);   // counted as link-local
            Assert.False(new IPAddressX("127.0.0.1").IsIPv4Workable);
            Assert.True(new IPAddressX("::1").IsIPv6LoopBack);
            var host = new IPAddressX("192.168.3.20");
            var mask = IPAddress.Parse("255.255.255.0");
            Assert.True(host.IsSameSubnet(IPAddress.Parse("192.168.3.99"), mask));
            Assert.False(host.IsSameSubnet(IPAddress.Parse("192.168.4.20"), mask));
            // Get_IPAddressX keeps the first three octets and puts 7 in the last.
            Assert.True(IPAddressX.Get_IPAddressX("192.168.3.20", 7).Equal(new IPAddressX("192.168.3.7")));
        }

        [Fact]
        public void NetInfoListsOnlyWorkableInterfaces()
        {
            // this machine has only loopback and a documentation-range address: none qualify there
            var info = new NetInfo();
            Assert.Equal(info.InterfaceCount, info.CommInterfaces.Count);
            foreach (var c in info.CommInterfaces)
            {
                Assert.True(new IPAddressX(c.HostIP).IsIPv4Workable);
                // Each interface's own subnet includes the address ending in 1.
                Assert.True(c.IsSameSubnet(IPAddressX.Get_IPAddressX(c.HostIP, 1)));
                Assert.Contains("netprefix: " + c.NetPrefix, c.Diag);
            }
            Assert.Equal(info.FirstCommInterface, info.FirstOrDefault(IPAddress.Loopback));
            Assert.StartsWith("No of interface: " + info.InterfaceCount, info.Diag);
            // Loopback maps to the single interface when there is one, and to null when there is
            // none.
            if (info.InterfaceCount == 1)
                Assert.Equal(info.FirstCommInterface.NIC.Name, StaticFun.GetCommInterface("127.0.0.1").NIC.Name);
            if (info.InterfaceCount == 0)
                Assert.Null(StaticFun.GetCommInterface("127.0.0.1"));
        }

        [Fact]
        public void HostNamesResolveOnce()
        {
            var local = new HostName_Ip("localhost");
            Assert.True(local.Valid);
            Assert.Contains(IPAddress.Loopback, local.ResolvedAddr);
            Assert.Contains("127.0.0.1", local.Diag);
            var bad = new HostName_Ip(new string('a', 300));   // refused before any lookup
            Assert.False(bad.Valid);
            Assert.Equal(0, bad.Count);
            // A refused name gives no addresses and a fixed diagnostic line.
            Assert.Equal("cannot resolve\n", bad.Diag.Replace("\r", ""));
        }

        [Fact]
        public async Task UdpClientsExchangeOnLoopback()
        {
            // Port 0 lets the system pick a free port, read back from the socket on the next line.
            var server = new ClsUdpClient2(new IPEndPoint(IPAddress.Loopback, 0));
            var client = new ClsUdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            int port = ((IPEndPoint)server.Client.Client.LocalEndPoint).Port;
            var request = new ClsDataFrame(new byte[] { 1, 2, 3 });

            // The receive is started before the client sends, so the datagram is not missed.
            var heard = server.ReceiveAsync(500);
            var replies = client.OneMsg_Async(request, "127.0.0.1", port, 1500, 1);
            var got = (await heard).Single();
            Assert.Equal("010203", got.Data.HexString);
            // The reply goes to the endpoint the request came from, and SendAsync returns the 2
            // bytes sent.
            Assert.Equal(2, await server.SendAsync(new byte[] { 9, 8 }, 2, got.RemoteEP.Address.ToString(), got.RemoteEP.Port));
            Assert.Equal("0908", (await replies).Single().Data.HexString);

            Assert.Equal(0, client.Close() + server.Close());
            server.Dispose();
        }
    }
}
