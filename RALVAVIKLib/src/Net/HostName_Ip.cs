/*
 * Resolves a host name through DNS once, in the constructor, and keeps the addresses. Valid
 * records whether the lookup threw. Count gives 0 and Diag prints "cannot resolve" when it is
 * false.
 */
using System.Text;
using System.Net;

namespace RALVAVIK.Lib.Net
{
    public class HostName_Ip
    {
        public HostName_Ip(string hostname)
        {
            try
            {
                // Any exception, such as a null or unknown name, leaves addr null and Valid false.
                // An IP address string comes back as that address.
                addr = Dns.GetHostAddresses(hostname);
                this.Valid = true;
            }
            catch
            {
                this.Valid = false;
            }

        }

        private IPAddress[] addr;

        public IPAddress[] ResolvedAddr
        {
            get
            {
                return addr;
            }
        }

        /// <summary>
        /// Count and Diag read addr only while this is true.
        /// </summary>
        public bool Valid { get; set; }

        public string Diag
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                if (Valid)
                {
                    sb.AppendLine("No of IP address: " + Count.ToString());
                    for (int i = 0; i < addr.Length; i++)
                    {
                        sb.AppendLine(addr[i].ToString());
                    }
                }
                else
                    sb.AppendLine("cannot resolve");
                return sb.ToString();
            }
        }

        /// <summary>
        /// 0 for a failed lookup, otherwise the number of addresses returned.
        /// </summary>
        public int Count
        {
            get
            {
                int count = 0;
                if (Valid)
                {
                    count = addr.Length;
                }
                return count;
            }
        }
    }
}
