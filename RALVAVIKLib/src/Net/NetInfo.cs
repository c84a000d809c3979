/*
 * Builds, at construction, a snapshot of the machine's network interfaces that carry at least one
 * IPv4 address passing IPAddressX.IsIPv4Workable, wrapping each in a CommInterface. The list keeps
 * the order the platform reports, so FirstCommInterface and the fallback in FirstOrDefault both
 * depend on it. Diag renders the same list as text, one line per interface.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;

namespace RALVAVIK.Lib.Net
{
    public class NetInfo
    {
        public List<CommInterface> CommInterfaces { get; }
        public CommInterface FirstCommInterface
        {
            get
            {
                if (CommInterfaces.Count > 0)
                    return CommInterfaces[0];
                else
                    return null;
            }
        }

        public int InterfaceCount { get { return CommInterfaces.Count; } }
        public string Diag
        {
            get
            {
                StringBuilder sb = new StringBuilder();

                CommInterface it;

                sb.AppendLine("No of interface: " + InterfaceCount.ToString());

                for (int i = 0; i < InterfaceCount; i++)
                {
                    it = CommInterfaces[i];

                    sb.Append(it.NICName + " : ");
                    sb.Append(it.MAC.ToString() + " : ");
                    sb.Append(it.Subnet.ToString() + " : ");
                    sb.Append(it.Mask.ToString());

                    sb.AppendLine();
                }

                return sb.ToString();
            }
        }

        public NetInfo()
        {
            CommInterfaces = new List<CommInterface>();
            // The list is read once here; later changes to the adapters are not seen until a new
            // instance is built.
            List<NetworkInterface> nics = Get_Workable_NetworkInterfaces();

            for (int i = 0; i < nics.Count; i++)
            {
                CommInterface myInterface = new CommInterface(nics[i]);
                CommInterfaces.Add(myInterface);
            }
        }

        /// <summary>
        /// Falls back to the first interface, or null when there is none, if no host address
        /// matches.
        /// </summary>
        public CommInterface FirstOrDefault(IPAddress hostIP)
        {
            foreach (CommInterface it in CommInterfaces)
            {
                // The first interface in list order whose host address matches wins.
                if (it.HostIP.Equals(hostIP))
                {
                    return it;
                }
            }

            return FirstCommInterface;
        }
        private List<NetworkInterface> Get_Workable_NetworkInterfaces()
        {
            List<NetworkInterface> worklst = new List<NetworkInterface>();

            NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();

            foreach (NetworkInterface oneNIC in interfaces)
            {
                // One workable address is enough to take the whole interface.
                foreach (UnicastIPAddressInformation ip in oneNIC.GetIPProperties().UnicastAddresses)
                {
                    IPAddressX localIPAddress = new IPAddressX(ip.Address);
                    if (localIPAddress.IsIPv4Workable && !worklst.Contains(oneNIC))
                        worklst.Add(oneNIC);    // sure
                }

            }

            return worklst;
        }
    }
}
