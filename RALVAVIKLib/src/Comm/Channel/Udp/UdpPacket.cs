/*
 * Holds one received datagram: the sender's endpoint and its bytes in a 256-byte frame. Diag needs
 * RemoteEP to be set.
 */
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;

namespace RALVAVIK.Lib.Comm.Channel.Udp
{
    public class UdpPacket
    {
        public NetworkInterface LocalNetworkInterface { get; set; }
        public IPEndPoint RemoteEP { get; set; }
        public ClsDataFrame Data { get; set; }

        public UdpPacket()
        {
            Data = new ClsDataFrame(256);
        }

        public string Diag { get { return string.Format("{0}/{1} => {2}", RemoteEP.Address.ToString(), RemoteEP.Port, Data.DiagFrame); } }
    }
}
