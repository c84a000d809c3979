// PLACEHOLDER: throwaway surface of the controller link so the app compiles; the real
// Single_B10_Network (controller-link helper) replaces this file. It does no I/O.
using System.Collections.Generic;
using RALVAVIK.Lib.Comm.Channel;
using RALVAVIK.Lib.Devices;

namespace RALVAVIK.Lib.Comm
{
    public class Single_B10_Network
    {
        private readonly List<ClsDataFrame> _cmds = new List<ClsDataFrame>();
        public Single_B10_Network(string addr, int port) { XRemoteAddr = addr; XRemotePort = port; }
        public string XRemoteAddr { get; set; }
        public int XRemotePort { get; set; }
        public void PausePolling() { }
        public void ResumePolling() { }
        public DL_B10A B10A { get; } = new DL_B10A(1);
        public void AppendCmd(ClsDataFrame frame) { _cmds.Add(frame); }
        public ChannelStatus XChannelStatus { get; } = ChannelStatus.disconnected;
        public CommErrorCounts XErrorCount { get; } = new CommErrorCounts();
    }

    public class CommErrorCounts
    {
        public bool XDisconnected { get; set; }
        public bool XNewRemoteFailed { get; set; }
        public int TotalMsg { get; set; }
        public int TotalOKMsg { get; set; }
        public int TotalErrorMsg { get; set; }
        public int TotalOpenChannelError { get; set; }
        public int TotalCloseChannelError { get; set; }
        public int TotalSendError { get; set; }
        public int TotalReceiveError { get; set; }
        public int TotalOtherError { get; set; }
        public int ErrorMsgAfterSwitchRemote { get; set; }
        public string Diag { get { return "placeholder"; } }
    }
}
