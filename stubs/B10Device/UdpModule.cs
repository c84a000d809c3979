using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;

namespace B10Device
{
    /// <summary>
    /// Stands for the module's UDP setup side on port 1500. It keeps its settings as the 35-byte
    /// answer to a probe: MAC 0-5, version 6, dest IP 7-10, dest port 11-12, module IP 13-16, module
    /// port 17-18, gateway 19-22, work mode 23, baud 24-26, serial byte 27, ID 28-30, mask 31-34
    /// (addresses and numbers lowest byte first). It listens on its own address and, shared with
    /// other modules, on the broadcast address of the interface holding it at start (127.255.255.255
    /// for 127/8, kept when it moves), so several modules answer one broadcast probe. The 40-byte
    /// probe "0123...789" gets the settings; a 40-byte setting command (MAC 0-5, "110415" 6-11,
    /// then the answer's bytes 7-34) with its own MAC is applied, and the module then listens and
    /// serves the B10 (TcpModule) at the new address and port. An address that is not this
    /// machine's is refused. Prints what it receives and answers.
    /// </summary>
    public class UdpModule
    {
        public const int C_Port = 1500;
        private const string C_Probe = "0123456789012345678901234567890123456789";

        private readonly B10Controller _b10;
        private readonly byte[] _settings = new byte[35];
        private readonly object _lock = new();
        private UdpClient _own, _broadcast;

        public TcpModule Tcp { get; private set; }

        /// <param name="xSerial">baud, data bits, parity (N, O, E, M or S) and stop bits: "115200,8N2"</param>
        public UdpModule(B10Controller xB10, byte[] xMac, IPAddress xAddress, int xPort,
                         IPAddress xGateway, IPAddress xMask, string xSerial)
        {
            _b10 = xB10;
            xMac.CopyTo(_settings, 0);
            _settings[6] = 0x21;                                    // version 2.1
            Put(xAddress.GetAddressBytes(), 13);
            Put(BitConverter.GetBytes(xPort), 17, 2);
            Put(xGateway.GetAddressBytes(), 19);
            _settings[23] = 3;                                      // TCP server
            string[] s = xSerial.Split(',');
            // data bits 5-8 count 0-3, parity N O E M S counts 0 8 24 40 56, two stop bits count 4
            Put(BitConverter.GetBytes(int.Parse(s[0])), 24, 3);
            _settings[27] = (byte)(s[1][0] - '5' + new[] { 0, 8, 24, 40, 56 }["NOEMS".IndexOf(s[1][1])] + (s[1][2] == '2' ? 4 : 0));
            _settings[30] = 4;                                      // ID 0,0,4
            Put(xMask.GetAddressBytes(), 31);
        }

        public string Mac => Convert.ToHexString(_settings, 0, 6);
        public IPAddress Address => new IPAddress(_settings[13..17].Reverse().ToArray());
        public int Port => BitConverter.ToUInt16(_settings, 17);

        /// <summary>
        /// Bytes lowest first into the settings: an address's four bytes reversed, a number's as they are.
        /// </summary>
        private void Put(byte[] xBytes, int xOffset, int xCount = 4)
        {
            if (xCount == 4) xBytes = xBytes.Reverse().ToArray();
            Array.Copy(xBytes, 0, _settings, xOffset, xCount);
        }

        /// <summary>
        /// The broadcast address of the interface of this machine holding xIP, or null when none does.
        /// </summary>
        private static IPAddress BroadcastOf(IPAddress xIP)
        {
            if (IPAddress.IsLoopback(xIP)) return IPAddress.Parse("127.255.255.255");
            var a = NetworkInterface.GetAllNetworkInterfaces().SelectMany(n => n.GetIPProperties().UnicastAddresses)
                    .FirstOrDefault(u => u.Address.Equals(xIP));
            if (a == null) return null;
            byte[] ip = xIP.GetAddressBytes(), mask = a.IPv4Mask.GetAddressBytes();
            for (int i = 0; i < 4; i++) ip[i] |= (byte)~mask[i];
            return new IPAddress(ip);
        }

        private static UdpClient Open(IPAddress xAddress)
        {
            var udp = new UdpClient();
            udp.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            udp.Client.Bind(new IPEndPoint(xAddress, C_Port));
            return udp;
        }

        public void Start()
        {
            IPAddress ip = Address, broadcast = BroadcastOf(ip)
                ?? throw new ArgumentException($"{ip} is not an address of this machine");
            Tcp = new TcpModule(_b10, ip, Port);
            Tcp.Start();
            Put(BitConverter.GetBytes(Tcp.Port), 17, 2);             // the one the system chose for 0
            _own = Open(ip);
            _ = ReceiveAsync(_own);
            // a module that moves stays on its wire: it keeps the broadcast it was started on
            if (_broadcast == null) _ = ReceiveAsync(_broadcast = Open(broadcast));
            Console.WriteLine($"module {Mac} on udp {ip}:{C_Port} and {_broadcast.Client.LocalEndPoint}, tcp {ip}:{Port}");
        }

        public void Stop()
        {
            _own.Close();
            _broadcast.Close();
            Tcp.Stop();
        }

        private async Task ReceiveAsync(UdpClient xUdp)
        {
            while (true)
            {
                UdpReceiveResult r;
                try { r = await xUdp.ReceiveAsync(); }
                catch (Exception) { return; }   // stopped
                lock (_lock)
                {
                    try { Handle(r.Buffer, r.RemoteEndPoint); }
                    catch (Exception e) { Console.WriteLine($"module {Mac}: {e.Message}"); }
                }
            }
        }

        private void Handle(byte[] xData, IPEndPoint xFrom)
        {
            Console.WriteLine($"module {Mac} udp from {xFrom}: {Convert.ToHexString(xData)}");
            if (Encoding.ASCII.GetString(xData) == C_Probe)
            {
                Console.WriteLine($"module {Mac} answer: {Convert.ToHexString(_settings)}");
                _own.Send(_settings, _settings.Length, xFrom);
            }
            else if (xData.Length == 40 && Encoding.ASCII.GetString(xData, 6, 6) == "110415"
                     && xData[..6].SequenceEqual(_settings[..6]))
            {
                IPAddress ip = new IPAddress(xData[18..22].Reverse().ToArray());
                if (BroadcastOf(ip) == null)
                {
                    Console.WriteLine($"module {Mac} refused the setting: {ip} is not an address of this machine");
                    return;
                }
                _own.Close();
                Tcp.Stop();
                Array.Copy(xData, 12, _settings, 7, 28);
                Console.WriteLine($"module {Mac} set to {Convert.ToHexString(_settings)}");
                Start();
            }
            else Console.WriteLine($"module {Mac} ignored it");
        }
    }
}
