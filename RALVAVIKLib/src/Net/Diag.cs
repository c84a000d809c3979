/*
 * Two static helpers for network interfaces. Diag.DisplayNetworkInterfaces builds a text report of
 * every interface: its description with an underline, its type and MAC address, its DNS flag, its
 * gateways, and for each unicast address the common flags plus IPv4 or IPv6 details from
 * IPAddressX. StaticFun.GetCommInterface picks the local CommInterface to use for a target address
 * from those NetInfo lists. The string and IPAddress overloads only wrap the target in IPAddressX
 * and call the IPAddressX version.
 */
using RALVAVIK.Lib.Comm;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Net.NetworkInformation;

namespace RALVAVIK.Lib.Net
{
    public class Diag
    {
        public static string DisplayNetworkInterfaces()
        {
            StringBuilder sb = new StringBuilder();

            //get the list of network interfaces
            NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
            IPGlobalProperties globalProperties = IPGlobalProperties.GetIPGlobalProperties();

            //describe the host
            sb.AppendLine($"IPv4 interface information for {globalProperties.HostName}.{globalProperties.DomainName}");
            sb.AppendLine();

            foreach (var item in interfaces)
            {
                //describe the network interface
                sb.AppendLine(item.Description);
                // An underline of '=' as long as the description.
                sb.AppendLine(string.Empty.PadLeft(item.Description.Length, '='));
                sb.AppendLine(item.NetworkInterfaceType.ToString());
                // PhysicalAddress prints as hex digits with no separators, and as an empty line
                // for an interface that has none.
                sb.AppendLine(item.GetPhysicalAddress().ToString());

                IPInterfaceProperties properties = item.GetIPProperties();
                sb.AppendLine($"IsDnsEnabled: {properties.IsDnsEnabled}");

                GatewayIPAddressInformationCollection gateways = properties.GatewayAddresses;
                foreach (var g in gateways)
                {
                    sb.AppendLine("gateway: " + g.Address.ToString());
                }

                foreach (var ip in properties.UnicastAddresses)
                {
                    // The wrapper supplies the IPv4 and IPv6 flags used below; the framework
                    // object supplies the rest.
                    IPAddressX ip2 = new IPAddressX(ip.Address);

                    sb.AppendLine();
                    sb.AppendLine($"\tUniCast: {ip.Address}");
                    sb.AppendLine($"\tAddressFamily: {ip.Address.AddressFamily}");
                    sb.AppendLine($"\tIsTransient: {ip.IsTransient}");
                    sb.AppendLine($"\tIsDnsEligible: {ip.IsDnsEligible}");

                    // The IPv4 block runs only when the wrapper reports IsIPv4Address; an address
                    // failing both checks prints just the common lines above.
                    if (ip2.IsIPv4Address)
                    {
                        sb.AppendLine($"\tIsIPv4LinkLocal: {ip2.IsIPv4LinkLocal}");
                        sb.AppendLine($"\tIsIPv4Loopback: {ip2.IsIPv4LoopBack}");
                        sb.AppendLine($"\tIPv4Mask: {ip.IPv4Mask}");
                    }

                    if (ip2.IsIPv6Address)
                    {
                        sb.AppendLine($"\tIsIPv6LinkLocal: {ip2.IsIPv6LinkLocal}");
                        sb.AppendLine($"\tIsIPv6SiteLocal: {ip2.IsIPv6SiteLocal}");
                        sb.AppendLine($"\tIsIPv6Loopbak: {ip2.IsIPv6LoopBack}");
                    }
                }

                sb.AppendLine();
            }
            return sb.ToString();
        }
    }

    public class StaticFun
    {
        public static CommInterface GetCommInterface(IPAddressX targetIP)
        {
            //get all the local IPAddress
            NetInfo info = new NetInfo();
            List<CommInterface> comms = info.CommInterfaces;

            //find which one with equal net ID
            CommInterface commInterface = null;
            // With exactly one local interface it is returned with no subnet check, even if the
            // target is on another network.
            if (comms.Count == 1)
                commInterface = comms[0];
            else
            {
                // With several interfaces, the first in NetInfo's order that shares the target's
                // subnet wins.
                for (int i = 0; i < comms.Count; i++)
                {
                    if (comms[i].IsSameSubnet(targetIP))
                    {
                        commInterface = comms[i];
                        break;
                    }
                }
            }
            // Null when no interface matches, and also when NetInfo reports none, since the loop
            // then never runs.
            return commInterface;
        }
        public static CommInterface GetCommInterface(string targetIP)
        {
            return StaticFun.GetCommInterface(new IPAddressX(targetIP));
        }

        public static CommInterface GetCommInterface(IPAddress targetIP)
        {
            return StaticFun.GetCommInterface(new IPAddressX(targetIP));
        }
    }
}
