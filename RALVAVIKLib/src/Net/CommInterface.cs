/*
 * Picks an IPv4 address from one network adapter and works out its mask, network prefix, broadcast
 * address and gateway in the constructor, so later calls only read stored values. The constructor
 * passes each unicast address through IPAddressX, which decides whether the address counts.
 * IsSameSubnet hands the chosen host address and mask back to IPAddressX for the comparison. Diag
 * formats all the stored values for display.
 */
using System.Net;
using System.Net.NetworkInformation;
using System.Text;

namespace RALVAVIK.Lib.Net
{
    public class CommInterface
    {
        private NetworkInterface _nic;
        public NetworkInterface NIC { get { return _nic; } }

        public PhysicalAddress MAC { get { return _nic.GetPhysicalAddress(); } }
        public string NICName { get { return _nic.Description; } }

        public IPAddress HostIP { get; }
        public IPAddress Mask { get; }
        public IPAddress Subnet { get; }
        public IPAddress NetPrefix { get; }
        public IPAddress Gateway { get; }
        public IPAddress Broadcast { get; }

        public string Diag
        {
            get
            {
                StringBuilder sb = new StringBuilder();

                // This throws when no unicast address passed the constructor's test, because
                // HostIP and the other addresses then stay null; only Gateway is checked for null.
                sb.AppendLine("host IP: " + HostIP.ToString());
                sb.AppendLine("mask: " + Mask.ToString());
                sb.AppendLine("netprefix: " + NetPrefix.ToString());
                sb.AppendLine("subnet: " + Subnet.ToString());
                sb.AppendLine("broadcast: " + Broadcast.ToString());

                if (Gateway == null)
                    sb.AppendLine("gateway: " + "null");
                else
                    sb.AppendLine("gateway: " + Gateway.ToString());

                sb.AppendLine("MAC: " + RALVAVIK.Lib.Tools.ByteArray.ToString(MAC.GetAddressBytes()));

                return sb.ToString();
            }
        }

        public CommInterface(NetworkInterface nic)
        {
            _nic = nic;
            // Each qualifying address overwrites the one before, so the last private,
            // non-loopback, non-link-local IPv4 address in the list is the one kept.
            foreach (UnicastIPAddressInformation ip in NIC.GetIPProperties().UnicastAddresses)
            {
                IPAddressX localIPAddress = new IPAddressX(ip.Address);

                if (localIPAddress.IsIPv4Workable)
                {
                    HostIP = ip.Address;
                    Mask = ip.IPv4Mask;

                    if (Mask == null) // under Linux / Mono
                    {
                        // class C
                        Mask = System.Net.IPAddress.Parse("255.255.255.0");
                    }

                    byte[] hostData = HostIP.GetAddressBytes();
                    byte[] maskData = Mask.GetAddressBytes();
                    byte[] subnetData = new byte[] { 255, 255, 255, 255 };
                    byte[] NetPrefixData = new byte[] { 255, 255, 255, 255 };
                    for (int i = 0; i < 4; i++)
                    {
                        NetPrefixData[i] = (byte)(hostData[i] & maskData[i]);
                        subnetData[i] = (byte)((hostData[i] & maskData[i]) | ~maskData[i]);
                    }

                    // Subnet and Broadcast are built from the same bytes, so both hold the
                    // broadcast address.
                    Subnet = new IPAddress(subnetData);
                    Broadcast = new IPAddress(subnetData);
                    NetPrefix = new IPAddress(NetPrefixData);

                    IPAddress myGateway = null;
                    // Only the last gateway listed is kept; when there is none, Gateway stays
                    // null.
                    foreach (GatewayIPAddressInformation address2 in _nic.GetIPProperties().GatewayAddresses)
                    {
                        myGateway = address2.Address;
                    }

                    Gateway = myGateway;
                }
            }
        }

        public bool IsSameSubnet(IPAddress targetIP)
        {
            IPAddressX ip = new IPAddressX(targetIP);
            // Compares the first four bytes of targetIP and HostIP under Mask.
            return ip.IsSameSubnet(HostIP, Mask);
        }
    }
}
