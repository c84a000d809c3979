// Stand-in for the controller's serial-to-Ethernet module with a B10 controller (Modbus RTU slave 1)
// behind it, for runs and tests on this machine. The TCP side is in TcpModule, the B10 in B10Controller,
// the UDP setup side on port 1500 (search and change of address) in UdpModule, started by --mac.
// Usage: B10Device [address] [port] [R0.i=Qn.b ...] [Qn=Rn ...] [--mac 0A0B0C0D0E01 [--gateway 127.0.0.1]
//                  [--mask 255.0.0.0] [--serial 115200,8N2]]
//   Qn=Rn: a dimmer on Qn reporting in Rn (see B10Controller).
//   defaults: 127.0.0.1 4002, nothing wired, no UDP side; the address must be one of this machine's.
using System.Net;
using B10Device;

var options = new Dictionary<string, string>();
var rest = new List<string>();
for (int i = 0; i < args.Length; i++)
    if (args[i].StartsWith("--")) options[args[i][2..]] = args[++i];
    else rest.Add(args[i]);
string[] plain = rest.Where(a => !a.Contains('=')).ToArray();
IPAddress address = IPAddress.Parse(plain.Length > 0 ? plain[0] : "127.0.0.1");
int port = plain.Length > 1 ? int.Parse(plain[1]) : 4002;
string[] wiring = rest.Where(a => a.Contains('=')).ToArray();

var b10 = new B10Controller(wiring);
if (options.TryGetValue("mac", out string mac))
{
    new UdpModule(b10, Convert.FromHexString(mac), address, port,
                  IPAddress.Parse(options.GetValueOrDefault("gateway", "127.0.0.1")),
                  IPAddress.Parse(options.GetValueOrDefault("mask", "255.0.0.0")),
                  options.GetValueOrDefault("serial", "115200,8N2")).Start();
}
else
{
    var tcp = new TcpModule(b10, address, port);
    tcp.Start();
    Console.WriteLine($"B10 stand-in on tcp {address}:{tcp.Port}");
}
Console.WriteLine($"wiring: {(wiring.Length == 0 ? "none" : string.Join(" ", wiring))}");
await Task.Delay(Timeout.Infinite);
