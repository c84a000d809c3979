// Stand-in for the controller's serial-to-Ethernet module with a B10 controller (Modbus RTU slave 1)
// behind it, for runs and tests on this machine. The TCP side is in TcpModule, the B10 in B10Controller.
// Usage: B10Device [address] [port] [R0.i=Qn.b ...]   defaults: 127.0.0.1 4002, nothing wired
using System.Net;
using B10Device;

string[] plain = args.Where(a => !a.Contains('=')).ToArray();
IPAddress address = IPAddress.Parse(plain.Length > 0 ? plain[0] : "127.0.0.1");
int port = plain.Length > 1 ? int.Parse(plain[1]) : 4002;
string[] wiring = args.Where(a => a.Contains('=')).ToArray();

var b10 = new B10Controller(wiring);
var tcp = new TcpModule(b10, address, port);
tcp.Start();
Console.WriteLine($"B10 stand-in on tcp {address}:{tcp.Port}, wiring: {(wiring.Length == 0 ? "none" : string.Join(" ", wiring))}");
await Task.Delay(Timeout.Infinite);
