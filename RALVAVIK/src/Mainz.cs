/*
 * Holds the app's shared state: the config storage, the B10 network link, the USR device server,
 * the room data and the error counters shown on the diagnostic page. The constructor loads or
 * presets the config, builds the network link from the last good address, creates the room data
 * and then starts a 500 ms timer. Each tick refreshes every room value and updates the page title.
 * It also switches the remote endpoint after a failed reconnect, saves a working endpoint as last
 * good, and copies the error counts into ErrorCount.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

using RALVAVIK.Lib.Comm;
using RALVAVIK.Lib.Tools;
using RALVAVIK.Lib.Net;
using RALVAVIK.NSConfig;
using RALVAVIK.NSControlPoint;
using RALVAVIK.NSInfo;
using RALVAVIK.Lib3.ViewModel;
using RALVAVIK.Lib.Devices.UsrDevice;

namespace RALVAVIK
{
    public sealed class Mainz
    {
        public RoomsPM XroomsPM { get; set; }
        private RoomsDP _roomsDP;
        public RoomsDP XroomsDP { get { return _roomsDP; } }
        public RootPage XrootPage { get; }
        private ClsConfigStorage _configStorage;

        private Single_B10_Network _net;
        private RALVAVIK_Info _info;
        private UsrTcpServer _usrDevice = new UsrTcpServer(null, false);

        private int _taskCount;
        private StringBuilder _diagMsg = new StringBuilder();
        private string _writeAsync;
        private string _readAsync;
        private string _connectedAddr;
        private string _connectedStatus;

        private ErrorCount_ViewModel _errorCount = new ErrorCount_ViewModel();
        public ErrorCount_ViewModel ErrorCount { get { return _errorCount; } }
        public ClsConfigStorage XConfigStorage { get { return _configStorage; } }
        public RALVAVIK_Info XInfo { get { return _info; } }

        public Mainz(RootPage rootPage)
        {
            _configStorage = new ClsConfigStorage( "dataFolder" , "config");
            // The config is read only when storage holds exactly one file. With zero or several
            // files, the default book from Preset_B10 is used instead.
            if (_configStorage.Files.Length == 1)
                _configStorage.XReadConfig();
            else _configStorage.XConfig.XBook = Preset_B10.Config_valviVelProject();
            // The config must be settled first, since both the discovery address and the starting
            // endpoint come from it.
            UsrTcpServer.XDiscoveryAddr = _configStorage.XConfig.XUsrDiscoveryAddr;
            _info = new RALVAVIK_Info();
            _net = new Single_B10_Network( _configStorage.XConfig.XLastGoodIP, _configStorage.XConfig.XLastGoodPort);

            XrootPage = rootPage;
            XroomsPM = _configStorage.XGet_RoomsPM(this);
            // _roomsDP must exist before the timer fires, because every tick sets its Title.
            GenerateRoomsDP();

            Device.StartTimer(TimeSpan.FromMilliseconds(500), () =>
            {
                _diagMsg.Clear();
                UpdateAll();
                if (B10_net.XErrorCount.XDisconnected)
                {
                    if (XInfo.OrientationChanged)  _roomsDP.Title = "Orientation Changed";
                    else _roomsDP.Title = "device disconnected";
                    if (B10_net.XErrorCount.XNewRemoteFailed)
                    {
                        if (B10_net.XRemoteAddr == _configStorage.XConfig.XUsrIP)
                        {
                            if (_configStorage.XConfig.XEnableInternet)
                            {
                                var ee = new RALVAVIK.Lib.Net.HostName_Ip(_configStorage.XConfig.XHostName);
                                if (ee.Valid)
                                {
                                    B10_net.XRemoteAddr = ee.ResolvedAddr[0].ToString();
                                    B10_net.XRemotePort = _configStorage.XConfig.XHostPort;
                                }
                            }
                        }
                        else
                        {
                            B10_net.XRemoteAddr = _configStorage.XConfig.XUsrIP;
                            B10_net.XRemotePort = _configStorage.XConfig.XUsrPort;
                        }
                    }
                }
                else
                {
                    _roomsDP.Title = _roomsDP.XPageNumberInTitle;
                    // While connected, the current endpoint is saved as last good only when it
                    // differs from the stored one, so the config is not rewritten on every tick.
                    if (B10_net.XRemoteAddr != _configStorage.XConfig.XLastGoodIP | B10_net.XRemotePort != _configStorage.XConfig.XLastGoodPort)
                    {
                        _configStorage.XConfig.XLastGoodIP = B10_net.XRemoteAddr;
                        _configStorage.XConfig.XLastGoodPort = B10_net.XRemotePort;
                        _configStorage.SaveConfig();
                    }
                }

                // These are copied on each tick, so the view model reflects B10_net's counters
                // with up to 500 ms of delay.
                _errorCount.TotalMsg = B10_net.XErrorCount.TotalMsg;
                _errorCount.Total_OKMsg =  B10_net.XErrorCount.TotalOKMsg;
                _errorCount.Total_ErrorMsg = B10_net.XErrorCount.TotalErrorMsg;
                _errorCount.TotalOpenChannelError = B10_net.XErrorCount.TotalOpenChannelError; 
                _errorCount.TotalCloseChannelError = B10_net.XErrorCount.TotalCloseChannelError;
                _errorCount.TotalSendError = B10_net.XErrorCount.TotalSendError;
                _errorCount.TotalReceiveError = B10_net.XErrorCount.TotalReceiveError;
                _errorCount.TotalOtherError = B10_net.XErrorCount.TotalOtherError;
                _errorCount.ErrorMsgAfterSwitch = B10_net.XErrorCount.ErrorMsgAfterSwitchRemote;

                 // Returning true keeps the timer repeating.
                 return true;
            });

        }
        public UsrTcpServer XUsrDevice
        {
            get { return _usrDevice; }
        }
        public Single_B10_Network B10_net { get { return _net; } }

        public int XtaskCount {
            get { return _taskCount; }
            set { _taskCount = value; }
        }

        public string XreadAsync
        { set { _readAsync = value; } }
        public string XwriteAsync
        { set { _writeAsync = value; } }
        public string XconnectedAddr
        { set { _connectedAddr = value; } }
        public string XconnectedStatus
        { set { _connectedStatus = value; } }

        public StringBuilder XDiagMsg { get { return _diagMsg; } }

        public RoomsDP GenerateRoomsDP()
        {
            _roomsDP = new RoomsDP("RoomsDP", this);
            return _roomsDP;
        }

        /// <summary>
        /// Visits each room in XroomsPM and each item within it, asking every item to refresh its
        /// value. It runs at the start of each timer tick.
        /// </summary>
        private void UpdateAll()
        {
            for (int i = 0; i < XroomsPM.Count; i++)
            {
                for (int j = 0; j < XroomsPM.ElementAt(i).Count; j++)
                {
                    XroomsPM.ElementAt(i).ElementAt(j).XUpdateValue();
                }
            }

        }

        public async Task<int> XSave_RoomsPM_into_Config()
        {
            _configStorage.XFrom_RoomsPM(XroomsPM);
            int ret1 = _configStorage.SaveConfig();
            // A non-zero result from SaveConfig is treated as failure: an error page is pushed
            // modally and the menu pane is closed.
            if (ret1 != 0)
            {
                await XrootPage.Navigation.PushModalAsync(new CP_DiagPage("error on saveConfig"));
                XrootPage.IsPresented = false;
                return 0;
            }
            return ret1;
        }
        public async Task<int> XGenerate_RoomsDP_from_Config()
        {
            // The rooms are rebuilt from the config in memory even when the read fails (clear
            // config rests on it); the read's result is returned.
            int ret = _configStorage.ReadConfig();
            XroomsPM = _configStorage.XGet_RoomsPM(this);
            GenerateRoomsDP();
            return ret;
        }
    }
}
