/*
 * Finds devices on the local network and sends new settings to one of them over a disposable UDP
 * client. FindDevice clears the shared found list and has Ping broadcast a fixed 40-byte probe to
 * port 1500 with the caller's receive timeout. It keeps only 35-byte replies and parses each into
 * a UsrSetting, one entry per MAC. SetDevice fills a fresh UsrSetting from its arguments,
 * broadcasts its 40-byte SettingCmd to the same port and returns how many packets came back.
 * Dispose closes and disposes the client once.
 */
using RALVAVIK.Lib.Comm;
using RALVAVIK.Lib.Comm.Channel.Udp;
using RALVAVIK.Lib.Net;
using RALVAVIK.Lib.Tools;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RALVAVIK.Lib.Devices.UsrDevice
{
    public class UsrTcpServer2 : IDisposable
    {
        /// <summary>
        /// Result of the last FindDevice, cleared at the start of each search and returned as-is by
        /// XFoundDevices.
        /// </summary>
        private List<UsrSetting> _foundDevices = new List<UsrSetting>();
        private ClsUdpClient2 _udp;
        /// <summary>
        /// Interface the client is bound to; stays null when binding is false.
        /// </summary>
        readonly CommInterface _inf;
        private bool disposed = false;   // Track whether Dispose has been called.

        #region Constructors
        /// <summary>
        /// With binding true the client is bound to xInf, or to NetInfo's first interface when xInf
        /// is null; with binding false an unbound client is created.
        /// </summary>
        public UsrTcpServer2(CommInterface xInf = null, bool binding = true)
        {
            if (binding)
            {
                if (xInf == null) _inf = new NetInfo().FirstCommInterface;
                else _inf = xInf;
                _udp = new ClsUdpClient2(_inf);
            }
            else
            {
                _udp = new ClsUdpClient2();
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns the live list, so caller changes affect IsExist and the diagnostic text.
        /// </summary>
        public List<UsrSetting> XFoundDevices { get { return _foundDevices; } }
        /// <summary>
        /// Numbered dump of each found device's DiagInfo, or "no data" when the list is empty.
        /// </summary>
        public string XFoundDevices_Diag
        {
            get
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                if (_foundDevices.Count == 0) sb.AppendLine("no data");
                else
                {
                    for (int i = 0; i < _foundDevices.Count; i++)
                    {
                        UsrSetting one = _foundDevices[i];
                        sb.AppendLine("");
                        sb.AppendLine(i.ToString() + " / updPacket data:");
                        sb.AppendLine(i.ToString() + " / UsrSetting " + one.DiagInfo);
                    }
                }
                return sb.ToString();
            }
        }
        #endregion

        /// <summary>
        /// Linear search comparing MAC bytes, so repeated answers from one device add a single
        /// entry.
        /// </summary>
        private bool IsExist(ClsDataFrame mac)
        {
            bool ret = false;

            byte[] mac_array = mac.DataArray;

            foreach (var s in XFoundDevices)
                if (ByteArray.Equal(s.XMac.DataArray, mac_array))
                { ret = true; break; }
            return ret;
        }
        private bool IsSame(UsrSetting xSetting, UsrSetting xConfig)
        {
            return (ByteArray.Equal(xSetting.XMac.DataArray, xConfig.XMac.DataArray)) &&
                  xSetting.XDestIP.Equal(xConfig.XDestIP) &&
                  xSetting.XDestPort == xConfig.XDestPort &&
                  xSetting.XUsrIP.Equal(xConfig.XUsrIP) &&
                  xSetting.XUsrPort == xConfig.XUsrPort &&
                  xSetting.XGateway.Equal(xConfig.XGateway) &&
                  xSetting.XSubMask.Equal(xConfig.XSubMask) &&
                  xSetting.XWorkMode == xConfig.XWorkMode &&
                  xSetting.XSpeed == xConfig.XSpeed &&
                  xSetting.XBits == xConfig.XBits &&
                  xSetting.XStopBit == xConfig.XStopBit &&
                  xSetting.XParity == xConfig.XParity &&
                  xSetting.XID0 == xConfig.XID0 &&
                  xSetting.XID1 == xConfig.XID1 &&
                  xSetting.XID2 == xConfig.XID2;
        }
        public int Close()
        {
            _udp.Close();
            return 0;
        }

        /// <summary>
        /// Sends a 40-byte ASCII probe to the fixed broadcast address and keeps only replies of
        /// exactly 35 bytes, the frame length UsrSetting parses.
        /// </summary>
        private async Task<Queue<UdpPacket>> Ping(int xRetries = 3, int xReceiveTimeOut = 1000)
        {
            string pingMsg = "0123456789012345678901234567890123456789";
            ClsDataFrame data = new ClsDataFrame(256);
            data.Frame = System.Text.Encoding.UTF8.GetBytes(pingMsg);
            data.Length = data.Frame.Length;

            var rxData = await _udp.OneMsg_Async(data, "255.255.255.255", 1500, xReceiveTimeOut, xRetries);
            Queue<UdpPacket> ret = new Queue<UdpPacket>();
            UdpPacket d;
            while (rxData.Count > 0)
            {
                d = rxData.Dequeue();
                if (d.Data.Length == 35) ret.Enqueue(d);
            }
            return ret;
        }
        /// <summary>
        /// timeOut_ms becomes Ping's receive timeout, with one try. The returned count is of
        /// accepted replies and can exceed the list size when a device answers more than once; it
        /// is 0 when none arrived.
        /// </summary>
        public async Task<int> FindDevice(int timeOut_ms)
        {
            _foundDevices.Clear();
            var ret = await Ping(1, timeOut_ms);
            if (ret.Count == 0)
                return 0;

            int cnt = ret.Count;
            while (ret.Count > 0)
            {
                UsrSetting d = new UsrSetting(ret.Dequeue());
                if (!IsExist(d.XMac)) _foundDevices.Add(d);
            }
            return cnt;
        }
        /// <summary>
        /// Builds a complete setting from the arguments and broadcasts its command with a 1000 ms
        /// timeout and one try. Work mode is always TCP_server and the IDs are fixed at 0, 0, 4.
        /// The mask must not be null because SettingCmd reads its bytes, while a null gateway is
        /// replaced by a fixed address.
        /// </summary>
        public async Task<int> SetDevice(ClsDataFrame xMac,
                                         IPAddressX computerIP, int computerPort,
                                         IPAddressX usrIP, int usrPort,
                                         IPAddressX gateway, IPAddressX mask,
                                         UsrSetting.Enum_Speed speed, UsrSetting.Enum_Bits bits,
                                         UsrSetting.Enum_StopBits stopbits, UsrSetting.Enum_Parity parity)
        {
            UsrSetting _setting = new UsrSetting();
            _setting.XMac = xMac;
            _setting.XDestIP = computerIP;
            _setting.XDestPort = computerPort;
            _setting.XUsrIP = usrIP;
            _setting.XUsrPort = usrPort;
            if (gateway == null)
            {
                _setting.XGateway = new IPAddressX("10.10.8.88");
            }
            else
            {
                _setting.XGateway = gateway;
            }
            _setting.XSubMask = mask;
            _setting.XWorkMode = UsrSetting.Enum_WorkMode.TCP_server;
            _setting.XSpeed = speed;
            _setting.XBits = bits;
            _setting.XStopBit = stopbits;
            _setting.XParity = parity;
            _setting.XID0 = 0;  //{1,0,4,0} //{1,1,4,0} //{0,1,4,0}
            _setting.XID1 = 0;
            _setting.XID2 = 4;  //USR­TCP232­B10

            // SettingCmd builds a new array on each read; both reads give 40 bytes, so Frame and
            // Length agree.
            ClsDataFrame SettingCmd2 = new ClsDataFrame(256);
            SettingCmd2.Frame = _setting.SettingCmd;
            SettingCmd2.Length = _setting.SettingCmd.Length;
            var temp = await _udp.OneMsg_Async(SettingCmd2, "255.255.255.255", 1500, 1000, 1);
            // The count printed here is also the return value, so 0 means the client returned no
            // packets for the command.
            System.Console.WriteLine("SetDevice: temp: " + temp.Count.ToString());
            return temp.Count;
        }
        /// <summary>
        /// Uses fixed serial parameters of 115200 baud, 8 data bits, 2 stop bits and no parity,
        /// packed into serial byte 7.
        /// </summary>
        public async Task<int> Config_B10(ClsDataFrame xMac, IPAddressX hostIP, int hostPort, IPAddressX usrIP, int usrPort, IPAddressX gateway, IPAddressX mask)
        {
            return await SetDevice(xMac, hostIP, hostPort, usrIP, usrPort, gateway, mask, UsrSetting.Enum_Speed.speed_115200, UsrSetting.Enum_Bits.bit_8,
                    UsrSetting.Enum_StopBits.stopbit_2, UsrSetting.Enum_Parity.parity_none);
        }

        /// <summary>
        /// Releases the client through the disposing path and tells the garbage collector that no
        /// finalization is needed.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The body runs once; later calls return at the flag check. Only the disposing path
        /// touches _udp, since managed objects must not be used during finalization, and the flag
        /// is set on either path.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (disposing)
            {
                _udp.Close();
                _udp.Dispose();
            }
            disposed = true;
        }
    }
}
