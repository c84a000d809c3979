/*
 * Provides two static helpers for networked serial devices: one turns a raw configuration byte
 * array into a UsrSetting by reading each field at a fixed offset, and one checks whether a device
 * with a given MAC, IP address and port answers a discovery run through UsrTcpServer.
 */
using System;
using System.Net.Sockets;
using RALVAVIK.Lib.Tools;
using RALVAVIK.Lib.Comm;
using static RALVAVIK.Lib.Tools.ByteArray;
using RALVAVIK.Lib.Net;

namespace RALVAVIK.Lib.Devices.UsrDevice
{
    public class Fun
    {
        /// <summary>
        /// Fields sit at fixed offsets: MAC in bytes 0-5, four-byte addresses at 12, 18, 24 and 36,
        /// ports at 16 and 22, mode at 28, speed at 29, IDs at 33-35; xConfig needs at least 36
        /// bytes for the ID reads. Versions are set to 0, not read.
        /// </summary>
        public static UsrSetting UsrSetting_From_Config(byte[] xConfig)
        {
            UsrSetting _us = new UsrSetting();
            _us.XMac = new ClsDataFrame(xConfig, 0, 6);
            _us.XMainVersion = 0;
            _us.XSubVerion = 0;
            _us.XDestIP = new IPAddressX(MidReverse(xConfig, 12, 4));
            _us.XDestPort = _us.GetPort(xConfig, 16);
            _us.XUsrIP = new IPAddressX(MidReverse(xConfig, 18, 4));
            _us.XUsrPort = _us.GetPort(xConfig, 22);
            _us.XGateway = new IPAddressX(MidReverse(xConfig, 24, 4));
            _us.XWorkMode = _us.GetWorkMode(xConfig, 28);
            _us.XSpeed = _us.GetSpeed(xConfig, 29);
            // Data bits, stop bits and parity are all read from byte 32.
            _us.XBits = _us.GetBits(xConfig, 32);
            _us.XStopBit = _us.GetStopBits(xConfig, 32);
            _us.XParity = _us.GetParity(xConfig, 32);
            _us.XID0 = xConfig[33];
            _us.XID1 = xConfig[34];
            _us.XID2 = xConfig[35];
            _us.XSubMask = new IPAddressX(MidReverse(xConfig, 36, 4));
            return _us;
        }
        /// <summary>
        /// Returns true only for a found device whose IP text, port and MAC all equal the
        /// arguments, stopping at the first match; returns false when discovery reports no devices.
        /// </summary>
        public static async System.Threading.Tasks.Task<bool> IsExist_UsrEP(byte[] targetMAC, string address, int port)
        {
            IPAddressX _UsrIP = new IPAddressX(address);
            int _usrPort = port;
            UsrTcpServer _usr = new UsrTcpServer(null, true);
            bool yFound = false;

            if (await _usr.FindDevice() > 0)
            {
                foreach (UsrSetting i in _usr.XFoundDevices)
                {
                    IPAddressX _i_UsrIP = i.XUsrIP;
                    int _i_UsrPort = i.XUsrPort;
                    byte[] _i_MAC = i.XMac.DataArray;

                    if (_i_UsrIP.ToString() == _UsrIP.ToString()
                        && _i_UsrPort == _usrPort
                        && RALVAVIK.Lib.Tools.ByteArray.Equal(_i_MAC, targetMAC))
                    {
                        yFound = true;
                        break;
                    }
                }
            }


            return yFound;
        }

    }
}
