using System.Text;

namespace RALVAVIK.Lib.Comm
{
    /// <summary>
    /// Counts channel results by CommErrorCode: 0 is a step done (open, send), a positive value a
    /// reply of that length, a negative value a failed message. ErrorMsg is the run of consecutive
    /// errors; a reply ends it.
    /// </summary>
    public class CommErrorCounts
    {
        // above this many errors in a row the link counts as down (TCP_Channel reconnects there too)
        private const int C_MaxError = 3;

        public int ErrorMsg { get; private set; }
        public int ErrorMsgAfterSwitchRemote { get; private set; }
        public int TotalMsg { get; private set; }
        public int TotalOKMsg { get; private set; }
        public int TotalErrorMsg { get; private set; }
        public int TotalOpenChannelError { get; private set; }
        public int TotalCloseChannelError { get; private set; }
        public int TotalSendError { get; private set; }
        public int TotalReceiveError { get; private set; }
        public int TotalOtherError { get; private set; }

        public bool XDisconnected => ErrorMsg > C_MaxError;
        /// <summary>
        /// The remote set last has had more errors than the limit since it was set.
        /// </summary>
        public bool XNewRemoteFailed => ErrorMsgAfterSwitchRemote > C_MaxError;

        public void XUpdate(int ret)
        {
            if (ret == 0) return;
            TotalMsg++;
            if (ret > 0)
            {
                TotalOKMsg++;
                ErrorMsg = 0;
                return;
            }

            TotalErrorMsg++;
            ErrorMsg++;
            ErrorMsgAfterSwitchRemote++;
            switch ((CommErrorCode)ret)
            {
                case CommErrorCode.Fail_closeChannel: TotalCloseChannelError++; break;
                case CommErrorCode.Fail_openChannel:
                case CommErrorCode.Fail_Timedout: TotalOpenChannelError++; break;
                case CommErrorCode.Fail_sendData: TotalSendError++; break;
                case CommErrorCode.Fail_receiveData: TotalReceiveError++; break;
                default: TotalOtherError++; break;
            }
        }

        /// <summary>
        /// Called when the link moves to another remote: the after-switch count starts again.
        /// </summary>
        public void SwitchRemote()
        {
            ErrorMsgAfterSwitchRemote = 0;
        }

        public string Diag
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine($"total msg: {TotalMsg}, ok: {TotalOKMsg}, error: {TotalErrorMsg}");
                sb.AppendLine($"open channel: {TotalOpenChannelError}, close channel: {TotalCloseChannelError}");
                sb.AppendLine($"send: {TotalSendError}, receive: {TotalReceiveError}, other: {TotalOtherError}");
                sb.AppendLine($"errors in a row: {ErrorMsg}, after switch remote: {ErrorMsgAfterSwitchRemote}");
                return sb.ToString();
            }
        }
    }
}
