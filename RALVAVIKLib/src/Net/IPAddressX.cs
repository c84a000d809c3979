/*
 * Extends IPAddress with byte-level tests for IPv4 address ranges and a masked subnet comparison.
 * Every constructor passes the address bytes to the base and caches them in addr, which all the
 * range properties read by index. IsIPv4Workable combines the range tests, and CommInterface uses
 * it to pick an adapter address.
 */
using System.Net;

namespace RALVAVIK.Lib.Net
{
    public class IPAddressX : IPAddress
    {
        /// <summary>
        /// Cached copy of the address bytes: 4 for IPv4, 16 for IPv6.
        /// </summary>
        private byte[] addr;

        public static IPAddressX Get_IPAddressX(string targetIP, byte lastDigit)
        {
            byte[] bytes = IPAddress.Parse(targetIP).GetAddressBytes();
            bytes[3] = lastDigit;
            return new IPAddressX(bytes);
        }

        public static IPAddressX Get_IPAddressX(IPAddress targetIP, byte lastDigit)
        {
            byte[] bytes = targetIP.GetAddressBytes();
            bytes[3] = lastDigit;
            return new IPAddressX(bytes);
        }


        public bool IsIPv4PrivateIntranet
        {
            get
            {
                // Only 10.x.x.x and 192.168.x.x count here.
                if (addr[0] == 10)
                    return true;

                if (addr[0] == 192 && addr[1] == 168)
                    return true;

                return false;
            }
        }

        public bool IsIPv4LinkLocal
        {
            get
            {
                if (addr[0] == 169 && addr[1] == 254)
                    return true;

                // 192.168.56.x is also treated as link-local here, which keeps it out of
                // IsIPv4Workable.
                if (addr[0] == 192 && addr[1] == 168 && addr[2] == 56)
                    return true;

                return false;
            }
        }

        public bool IsIPv4LoopBack
        {
            get { return addr[0] == 127 && addr[3] == 1; }
        }

        public bool IsIPv6LoopBack
        {
            // Reads byte 15, so it may only be read on a 16-byte address.
            get { return addr[0] == 0 && addr[1] == 0 && addr[2] == 0 && addr[15] == 1; }
        }

        public bool IsIPv4Address
        {
            get { return addr.Length == 4; }
        }

        public bool IsIPv6Address
        {
            get { return addr.Length == 16; }
        }

        public bool IsIPv4Workable
        {
            get
            {
                // IsIPv4Address is tested first so the byte checks after it never run on an IPv6
                // address.
                return IsIPv4Address && !IsIPv4LoopBack && !IsIPv4LinkLocal && IsIPv4PrivateIntranet;
            }
        }

        public bool Equal(IPAddressX b)
        {
            // Compares the text forms without regard to case, which matters for IPv6 hex digits.
            return (ToString().ToLower() == b.ToString().ToLower());
        }

        /// <summary>
        /// Only the bytes are passed on, so an IPv6 scope id is not carried over.
        /// </summary>
        public IPAddressX(IPAddress address) : base(address.GetAddressBytes())
        {
            addr = GetAddressBytes();
        }

        public IPAddressX(byte[] address) : base(address)
        {
            addr = GetAddressBytes();
        }

        public IPAddressX(string address) : base(IPAddress.Parse(address).GetAddressBytes())
        {
            addr = GetAddressBytes();
        }

        public bool IsSameSubnet(IPAddressX targetHost, IPAddressX mask)
        {
            byte[] ta = targetHost.GetAddressBytes();
            byte[] mk = mask.GetAddressBytes();
            bool result = true;

            for (int i = 0; i < 4; i++)
            {
                if ((ta[i] & mk[i]) != (addr[i] & mk[i]))
                {
                    result = false;
                    break;
                }
            }

            return result;
        }

        public bool IsSameSubnet(IPAddress targetHost, IPAddress mask)
        {
            return IsSameSubnet(new IPAddressX(targetHost), new IPAddressX(mask));
        }
    }
}
