/*
 * Holds one device's network settings (MAC, user address and port, host, gateway, last good
 * address) together with a control book. The constructor fills them with fixed defaults, and Diag
 * renders them as a multi-line text report. Every property has a public setter, so any value,
 * including XBook, can be replaced after construction.
 */
using Newtonsoft.Json;
using System.Text;

namespace RALVAVIK.NSConfig
{
	public class ClsConfig
	{
		public string XMAC { get; set; }
		public string XUsrIP { get; set; }
		public int XUsrPort { get; set; }
        public bool XEnableInternet { get; set; }
        public bool XEnable_wifi { get; set; }
        public string XResolvedIP { get; set; }
        public string XHostName { get; set; }
        public int XHostPort { get; set; }

        public string XGateway { get; set; }
        public string XLastGoodIP { get; set; }
        public int XLastGoodPort { get; set; }
        public string XUsrDiscoveryAddr { get; set; }
        public NSControlPoint.ClsControlBook XBook { get; set; }
        /// <summary>
        /// Builds the report one AppendLine at a time. It reads XBook.Diag, so XBook must not be
        /// null or this getter throws.
        /// </summary>
        public string Diag
        {
            get
            {
                var _ret = new StringBuilder();
                _ret.AppendLine("device ethernet port:");
                _ret.AppendLine("MAC: " + XMAC);
                _ret.AppendLine("IP addr:" + XUsrIP);
                _ret.AppendLine("Port:" + XUsrPort.ToString());
                _ret.AppendLine("Host name:" + XHostName);
                _ret.AppendLine("Host port:" + XHostPort.ToString());
                _ret.AppendLine("Gateway:" + XGateway);
                _ret.AppendLine(
                    "Enable internet access: " + XEnableInternet.ToString());
                _ret.AppendLine("Last good IP: " + XLastGoodIP);
                _ret.AppendLine("Last good port: " + XLastGoodPort.ToString());
                _ret.AppendLine();
                _ret.AppendLine("control book:" + XBook.Diag);
                return _ret.ToString();
            }
        }
		public ClsConfig()
		{
            XMAC = "001122334455";
            XUsrIP = "192.168.1.253";
            XUsrPort = 4002;
            XHostName = "device-host.example";
            XHostPort = 4002;
            XGateway = "192.168.1.1";
            // These are copied after XUsrIP and XUsrPort are set, so the last good address starts
            // equal to the user address. Later assignments to XUsrIP or XUsrPort do not update
            // them.
            XLastGoodIP = XUsrIP;
            XLastGoodPort = XUsrPort;
            XEnableInternet = false;
            XUsrDiscoveryAddr = "255.255.255.255";
            XBook = new NSControlPoint.ClsControlBook();
		}
    }
}
