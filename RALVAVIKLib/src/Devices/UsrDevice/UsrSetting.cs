/*
 * Holds the network and serial settings of one device and converts them to and from raw bytes.
 * Analysis parses a 35-byte reply frame at fixed offsets into the X properties, and SettingCmd
 * packs the same properties into a 40-byte command frame. SettingCmd writes IP octets fourth byte
 * first and writes ports and baud rate low byte first. Analysis reads ports and baud rate the same
 * way and reads IPs through ByteArray.MidReverse. Data bits, stop bits and parity share one byte
 * in both frames. SerialPortInfo, DiagInfo and KeyInfo only render the current properties as text.
 */
using RALVAVIK.Lib.Comm;
using RALVAVIK.Lib.Comm.Channel.Udp;
using RALVAVIK.Lib.Net;
using RALVAVIK.Lib.Tools;
using System;
using System.Net;
using System.Text;

namespace RALVAVIK.Lib.Devices.UsrDevice
{
    public class UsrSetting
    {
        #region properties

        /// <summary>Mac Address,示例：{00,1E,59,91,21,20}</summary>
        public ClsDataFrame XMac { get; set; }
        /// <summary>硬件版本，示例：2</summary>
        public int XMainVersion { get; set; }
        /// <summary>软件版本，示例：1</summary>
        public int XSubVerion { get; set; }
        /// <summary>要连接的目标主机 IP 地址，不支持域名链接。如连接电脑，需要填写电脑的IP地址，示例：10.10.8.27</summary>
        public IPAddressX XDestIP { get; set; }
        /// <summary>要连接到目标主机的端口号，示例：10000</summary>
        public int XDestPort { get; set; }
        /// <summary>模块 IP，可动态填写。若要使用 DHCP,只需要填写 IP:0.0.0.0 即可，示例：10.10.8.88</summary>
        public IPAddressX XUsrIP { get; set; }
        /// <summary>模块监听端口，示例：8080</summary>
        public int XUsrPort { get; set; }
        /// <summary>IP 地址，若要使用 DHCP，默认不留即可。如使用静态 IP,按照公司网络的实际要求，示例：10.10.8.254</summary>
        public IPAddressX XGateway { get; set; }
        /// <summary>工作模式，示例：1</summary>
        public Enum_WorkMode XWorkMode { get; set; }
        /// <summary>串口波特率以及串口数据参数，示例：115200bits/s</summary>
        public Enum_Speed XSpeed { get; set; }
        /// <summary>串口波特率以及串口数据参数，示例：8位</summary>
        public Enum_Bits XBits { get; set; }
        /// <summary>串口波特率以及串口数据参数，示例：1位</summary>
        public Enum_StopBits XStopBit { get; set; }
        /// <summary>串口波特率以及串口数据参数，示例：无检验</summary>
        public Enum_Parity XParity { get; set; }
        /// <summary>示例：0</summary>
        public int XID0 { get; set; }//{1,0,4,0} //{1,1,4,0} //{0,1,4,0}
        /// <summary>示例：0</summary>
        public int XID1 { get; set; }
        /// <summary>示例：4,USR­TCP232­B10,硬件标识</summary>
        public int XID2 { get; set; }//USR­TCP232­B10
        /// <summary>模块子网掩码用于判定目的接收方的位置，示例：255.255.255.0</summary>
        public IPAddressX XSubMask { get; set; }

        /// <summary>
        /// Raw bytes this setting was parsed from; null for a setting built with the default
        /// constructor.
        /// </summary>
        public byte[] PolledData { get; }
        /// <summary>
        /// Sender of the reply when built from a UdpPacket; null otherwise.
        /// </summary>
        public IPEndPoint RemoteEP { get; set; }

        /// <summary>
        /// Compact serial-line text built from each enum member's name, taking the part after the
        /// underscore: speed_115200, bit_8, parity_none and stopbit_1 give "115200/8/none/1". Every
        /// enum property must hold a named member, because a name without an underscore leaves no
        /// second part to index.
        /// </summary>
        public string SerialPortInfo
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(XSpeed.ToString().Split('_')[1] );
                sb.Append("/" + XBits.ToString().Split('_')[1]);
                sb.Append("/" + XParity.ToString().Split('_')[1]);
                sb.Append("/" + XStopBit.ToString().Split('_')[1]);
                return sb.ToString();
            }
        }
        /// <summary>
        /// Multi-line dump of every parsed field, shown by XFoundDevices_Diag. XMac and every IP
        /// property must be set, since each is dereferenced.
        /// </summary>
        public string DiagInfo
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("MAC: " + XMac.HexSpaceString);
                sb.AppendLine($"version: {XMainVersion}.{XSubVerion}");
                sb.AppendLine("host IP: " + XDestIP.ToString());
                sb.AppendLine("host port: " + XDestPort.ToString());
                sb.AppendLine("usr IP: " + XUsrIP.ToString());
                sb.AppendLine("usr port: " + XUsrPort.ToString());
                sb.AppendLine("gateway: " + XGateway.ToString());
                sb.AppendLine("submask: " + XSubMask.ToString());
                sb.AppendLine(XWorkMode.ToString());
                sb.AppendLine("speed: " + XSpeed.ToString());
                sb.AppendLine("bits: " + XBits.ToString());
                sb.AppendLine("stop bit: " + XStopBit.ToString());
                sb.AppendLine("parity: " + XParity.ToString());
                sb.Append("ID: ");
                sb.Append(XID0.ToString() + ",");
                sb.Append(XID1.ToString() + ",");
                sb.Append(XID2.ToString() );
                sb.AppendLine();
                return sb.ToString();
            }
        }
        /// <summary>
        /// Shorter summary limited to the MAC, the version and the module's own address, port,
        /// gateway and mask, ending with a blank line.
        /// </summary>
        public string KeyInfo
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("MAC: " + XMac.HexSpaceString);
                sb.AppendLine($"version: {XMainVersion}.{XSubVerion}");
                sb.AppendLine("usr IP: " + XUsrIP.ToString());
                sb.AppendLine("usr port: " + XUsrPort.ToString());
                sb.AppendLine("gateway: " + XGateway.ToString());
                sb.AppendLine("submask: " + XSubMask.ToString());
                sb.AppendLine();
                return sb.ToString();
            }
        }
        /// <summary>
        /// Builds a new 40-byte command on each read. The MAC goes at 0-5 and six fixed ASCII bytes
        /// at 6-11. Then come destination IP, destination port, module IP, module port, gateway,
        /// work mode, baud rate, the serial byte, the three IDs and the subnet mask. XMac, XDestIP,
        /// XUsrIP, XGateway and XSubMask must all be set.
        /// </summary>
        public byte[] SettingCmd
        {
            get
            {
                byte[] cmdData = new byte[40];
                ByteArray.CopyData(cmdData, 0, 6, XMac.Frame, 0);

                cmdData[6] = (byte)'1';
                cmdData[7] = (byte)'1';
                cmdData[8] = (byte)'0';
                cmdData[9] = (byte)'4';
                cmdData[10] = (byte)'1';
                cmdData[11] = (byte)'5';
                cmdData[12] = XDestIP.GetAddressBytes()[3];
                cmdData[13] = XDestIP.GetAddressBytes()[2];
                cmdData[14] = XDestIP.GetAddressBytes()[1];
                cmdData[15] = XDestIP.GetAddressBytes()[0];
                // Ports go low byte first and must fit in 0..65535, since each byte cast keeps
                // only 8 bits: 10000 gives 16 then 39.
                cmdData[16] = (byte)(XDestPort % 256);
                cmdData[17] = (byte)(XDestPort / 256);
                cmdData[18] = XUsrIP.GetAddressBytes()[3];
                cmdData[19] = XUsrIP.GetAddressBytes()[2];
                cmdData[20] = XUsrIP.GetAddressBytes()[1];
                cmdData[21] = XUsrIP.GetAddressBytes()[0];
                cmdData[22] = (byte)(XUsrPort % 256);
                cmdData[23] = (byte)(XUsrPort / 256);
                cmdData[24] = XGateway.GetAddressBytes()[3];
                cmdData[25] = XGateway.GetAddressBytes()[2];
                cmdData[26] = XGateway.GetAddressBytes()[1];
                cmdData[27] = XGateway.GetAddressBytes()[0];
                cmdData[28] = (byte)XWorkMode;
                // The baud rate spreads over three bytes, low first: 115200 gives 0 here, then 450
                // splits into 194 at 30 and 1 at 31.
                cmdData[29] = (byte)((int)XSpeed % 256);
                int temp = (int)XSpeed / 256;
                cmdData[30] = (byte)(temp % 256);
                cmdData[31] = (byte)(temp / 256);
                // The three fields occupy disjoint bits (see the masks below), so adding them
                // equals OR-ing them: bit_8 (3) + stopbit_2 (4) + parity_none (0) gives 7.
                cmdData[32] = (byte)((int)XParity + (int)XStopBit + (int)XBits);
                cmdData[33] = (byte)XID0;
                cmdData[34] = (byte)XID1;
                cmdData[35] = (byte)XID2;
                cmdData[36] = XSubMask.GetAddressBytes()[3];
                cmdData[37] = XSubMask.GetAddressBytes()[2];
                cmdData[38] = XSubMask.GetAddressBytes()[1];
                cmdData[39] = XSubMask.GetAddressBytes()[0];
                return cmdData;
            }
        }

        #endregion

        #region "Enumerations"

        /// <summary>
        /// Each value is the raw byte written at offset 28 of SettingCmd and read at offset 23 of a
        /// reply.
        /// </summary>
        public enum Enum_WorkMode
        {
            UDP_Client = 0,
            TCP_Client = 1,
            UDP_server = 2,
            TCP_server = 3
        }
        /// <summary>
        /// Values are the baud rate itself, so the enum casts directly to and from the three-byte
        /// little-endian field.
        /// </summary>
        public enum Enum_Speed
        {
            speed_115200 = 115200,
            speed_38400 = 38400,
            speed_19200 = 19200,
            speed_9600 = 9600,
            speed_4800 = 4800,
            speed_2400 = 2400
        }
        /// <summary>
        /// Values are the two low bits of the serial byte, selected by CBits_mask.
        /// </summary>
        public enum Enum_Bits
        {
            bit_8 = 3,
            bit_7 = 2,
            bit_6 = 1,
            bit_5 = 0
        }
        /// <summary>
        /// Value 4 is bit 2 of the serial byte, selected by CStopBit_mask.
        /// </summary>
        public enum Enum_StopBits
        {
            stopbit_1 = 0,
            stopbit_2 = 4
        }
        /// <summary>
        /// Values sit in bits 3-5 of the serial byte: 24 is 0x18 and 56 is 0x38, so every member
        /// passes CParity_mask unchanged.
        /// </summary>
        public enum Enum_Parity
        {
            parity_none = 0,
            parity_odd = 8,
            parity_even = 24,
            parity_mark = 40,
            parity_space = 56
        }
        public enum Enum_special_function
        {
            fun_nothing = 0,
            fun_RS485 = 4
        }
        /// <summary>
        /// These masks split the shared serial byte back into its three fields. They do not
        /// overlap, which is what lets SettingCmd combine the fields by addition.
        /// </summary>
        public const int CBits_mask = 0x03;
        public const int CStopBit_mask = 0x04;
        public const int CParity_mask = 0x38;
        #endregion

        /// <summary>
        /// Starts an empty setting for building a command. Only XMac is created, so the other
        /// reference properties must be assigned before SettingCmd or DiagInfo is read.
        /// </summary>
        public UsrSetting()
        {
            XMac = new ClsDataFrame(256);
            PolledData = null;
            RemoteEP = null;
        }
        public UsrSetting(byte[] xReceived)
        {
            PolledData = xReceived;
            RemoteEP = null;
            Analysis(xReceived);
        }
        /// <summary>
        /// PolledData keeps the packet's DataArray while Analysis parses its Frame.
        /// </summary>
        public UsrSetting(UdpPacket xReceivedPacket)
        {
            PolledData = xReceivedPacket.Data.DataArray;
            RemoteEP = xReceivedPacket.RemoteEP;
            Analysis(xReceivedPacket.Data.Frame);
        }

        /// <summary>
        /// Parses a reply frame at fixed offsets up to index 34, so the frame must hold at least 35
        /// bytes, the length Ping filters for. A reply has one version byte at 6 where the command
        /// has six fixed bytes, so every later field sits 5 bytes earlier than in SettingCmd.
        /// </summary>
        private void Analysis(byte[] xReceived)
        {
            XMac = new ClsDataFrame(xReceived, 0, 6);
            // The version byte holds the main version in its high nibble and the sub version in
            // its low nibble: 0x21 gives 2 and 1.
            XMainVersion = xReceived[6] / 16;
            XSubVerion = xReceived[6] % 16;
            XDestIP = new IPAddressX(ByteArray.MidReverse(xReceived, 7, 4));
            XDestPort = GetPort(xReceived, 11);
            XUsrIP = new IPAddressX(ByteArray.MidReverse(xReceived, 13, 4));
            XUsrPort = GetPort(xReceived, 17);
            XGateway = new IPAddressX(ByteArray.MidReverse(xReceived, 19, 4));
            XWorkMode = GetWorkMode(xReceived, 23);
            XSpeed = GetSpeed(xReceived, 24);
            // Offset 27 is the single serial byte; each getter masks out its own field.
            XBits = GetBits(xReceived, 27);
            XStopBit = GetStopBits(xReceived, 27);
            XParity = GetParity(xReceived, 27);
            XID0 = xReceived[28];
            XID1 = xReceived[29];
            XID2 = xReceived[30];

            XSubMask = new IPAddressX(ByteArray.MidReverse(xReceived, 31, 4));
        }
        /// <summary>
        /// Reads a little-endian 16-bit port: bytes 16 and 39 give 39*256+16 = 10000.
        /// </summary>
        public int GetPort(byte[] frame, int xOffset)
        {
            int rtn = (frame[xOffset + 1] << 8) + frame[xOffset ];
            return rtn;
        }

        public Enum_WorkMode GetWorkMode(byte[] frame, int xOffset)
        {
            return (Enum_WorkMode)(frame[xOffset]);
        }
        /// <summary>
        /// Walks the three bytes from the highest down, so bytes 0, 194, 1 accumulate 1, then 450,
        /// then 115200.
        /// </summary>
        public Enum_Speed GetSpeed(byte[] frame, int xOffset)
        {
            dynamic temp = 0;
            for (int i = xOffset + 2; i >= xOffset; i--)
                temp = temp * 256 + frame[i];
            return (Enum_Speed)temp;
        }
        /// <summary>
        /// Low two bits only: serial byte 7 gives 3, bit_8.
        /// </summary>
        public Enum_Bits GetBits(byte[] frame, int xOffset)
        {
            return (Enum_Bits)(frame[xOffset] & CBits_mask );
        }
        /// <summary>
        /// Bit 2 only: serial byte 7 gives 4, stopbit_2.
        /// </summary>
        public Enum_StopBits GetStopBits(byte[] frame, int xOffset)
        {
            return (Enum_StopBits)(frame[xOffset] & CStopBit_mask);
        }
        /// <summary>
        /// Bits 3-5 only: 7 gives 0, parity_none; 0x1B gives 24, parity_even.
        /// </summary>
        public Enum_Parity GetParity(byte[] frame, int xOffset)
        {
            int temp = frame[xOffset] & CParity_mask;
            return (Enum_Parity)temp;
        }
    }
}
