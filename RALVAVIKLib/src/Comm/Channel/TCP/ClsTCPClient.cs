using System;
using RALVAVIK.Lib.Comm;
using RALVAVIK.Lib.Net;
using System.Threading.Tasks;
using System.Net.Sockets;
using System.Net;
using System.Threading;
using System.Text;

namespace RALVAVIK.Lib.Comm.Channel.TCP
{
    #region TcpPortParameters
    /// <summary>
    /// It is one way to wrap-up the remoteIP and remote port together as an
    /// EndPoint to open the port
    /// </summary>
    public class TcpPortParameters
    {
        /// <summary>
        /// Kept for display only. OpenChannelAsync connects using RemoteEP alone.
        /// </summary>
        public IPEndPoint HostEP { get; set; }
        public IPEndPoint RemoteEP { get; set; }
        public bool HasHostEP { get { return HostEP != null; } }
        public bool HasRemoteEP { get { return RemoteEP != null; } }
        public string DisplayMsg
        {
            get
            {
                var firesult = new StringBuilder();
                if (HostEP != null)
                    firesult.AppendLine("host: " + HostEP.ToString());
                if (RemoteEP != null)
                    firesult.AppendLine("remote: " + RemoteEP.ToString());
                // Returns "no data" when neither endpoint is set.
                if (firesult.Length == 0)
                    return ("no data");
                else
                    return (firesult.ToString());
            }
        }

        /// <summary>
        /// There are two endpoints - host and remote. host endpoint is not neccessary
        /// </summary>
        /// <param name="xHostEP"></param>
        /// <param name="xRemoteEP"></param>
        public TcpPortParameters(IPEndPoint xHostEP, IPEndPoint xRemoteEP)
        {
            HostEP = xHostEP;
            RemoteEP = xRemoteEP;
        }

        /// <summary>
        /// This is to ignore or don't consider host endpoint
        /// </summary>
        /// <param name="xRemoteEP"></param>
        public TcpPortParameters(IPEndPoint xRemoteEP)
        {
            HostEP = null;
            RemoteEP = xRemoteEP;
        }

        /// <param name="xRemoteAddress">
        /// for B10, can be 192.168.1.x
        /// for TSM, can be 192.168.2.x
        /// </param>
        /// <param name="xRemotePort">
        /// for TSM, 12000
        /// for B10, may be 1400</param>
        public TcpPortParameters(string xRemoteAddress, int xRemotePort)
        {
            HostEP = null;
            // IPAddress.Parse throws a FormatException here, at construction, for text that is not
            // an IP address.
            RemoteEP = new IPEndPoint(IPAddress.Parse(xRemoteAddress), xRemotePort);
        }

        public TcpPortParameters()
        {
            HostEP = null; ;
            RemoteEP = null;
        }
    }
    #endregion

    /// <summary>
    /// This class is wrapper for System.Net.Sockets.TcpClient and its related supporting class
    /// to perform the common tasks upon the TcpClient such as ConnectAsync(), ReadAsync(), WriteAsync() //2018/08/26
    /// </summary>
    public class ClsTCPClient : I_Channel
    {
        #region Perperties
        public TcpPortParameters TcpPortParameters { get; set; }
        /// <summary>
        /// Always null; received data goes into the frame the caller passes in.
        /// </summary>
        public ClsRoundRibbonBuffer RxBuffer { get { return (null); } }
        /// <summary>
        /// Error text accumulates; nothing in this class clears it.
        /// </summary>
        public string Diag { get { return (_diagMsg.ToString()); } }
        #endregion

        #region Local Variables
        /// <summary>
        /// One TcpClient serves the whole lifetime of the object; after Dispose it cannot be
        /// reopened.
        /// </summary>
        private TcpClient _tcp = new TcpClient();
        private StringBuilder _diagMsg = new StringBuilder();
        /// <summary>
        /// A read still running when its receive timed out, and the frame it fills; the next
        /// receive takes its bytes.
        /// </summary>
        private Task<int> _readTask;
        private ClsDataFrame _readFrame;
        #endregion

        #region construtor
        public ClsTCPClient(TcpPortParameters xTcpPortParameters)
        {
            TcpPortParameters = xTcpPortParameters;
        }

        public ClsTCPClient(string remoteAddr, int remotePort)
        {
            TcpPortParameters = new TcpPortParameters(remoteAddr, remotePort);
        }
        #endregion

        #region be able to call in async mode
        public Boolean IsConnected
        {
            get { return (_tcp.Connected); }
        }

        /// <summary>
        /// Returns 0 when connected. -1 means an existing connection could not be dropped. -2 means
        /// a timeout or no connection afterwards. -6 means ConnectAsync threw.
        /// </summary>
        public async Task<int> OpenChannelAsync(int timeOutInMillisecond = 1000)
        {
            _readTask = null;   // it reads the connection being replaced
            // if already connected, close the current connection
            if (IsConnected)
            {
                try
                {
                    // Disconnect(true) keeps the socket reusable for the reconnect below.
                    _tcp.Client.Disconnect(true);
                }
                catch
                {
                    return -1;
                }
            }

            // To prevent from determominism that failed to connect when the target is slow to shut down the connection
            var _delayTask = Task.Delay(200); // if not make sure completion of this
            if (IsConnected)
            {
                return -1;
            }

            // make sure no hanging if no server response on the ConnectAsync
            var tcs = new TaskCompletionSource<object>();
            var cts = new CancellationTokenSource();
            cts.CancelAfter(TimeSpan.FromMilliseconds(timeOutInMillisecond));
            // On timeout only tcs is cancelled. The ConnectAsync task keeps running and is not
            // awaited.
            cts.Token.Register(() => tcs.TrySetCanceled());
            try
            {
                var openAsync = _tcp.ConnectAsync(TcpPortParameters.RemoteEP.Address, TcpPortParameters.RemoteEP.Port);
                // WhenAny does not rethrow a failed connect; that case surfaces as -2 through the
                // IsConnected check below.
                await Task.WhenAny(openAsync, tcs.Task);
                if (tcs.Task.IsCanceled)
                {
                    return -2;      // time out
                }
            }
            catch
            {
                return -6;      // something wrong from the socket
            }

            // To prevent from determominism that failed to send with IsConnected as false on sending the first frame
            var delayConnect = Task.Delay(200);
            if (!IsConnected)
            {
                return -2;
            }

            return 0;
        }

        /// <summary>
        /// The timeout is in seconds. Any failure, including GetStream on an unconnected client,
        /// returns -3 and is logged to Diag.
        /// </summary>
        public async Task<int> SendAsync(ClsDataFrame txFrame, int xTimeOutSec = 1)
        {
            int ret = 0;
            try
            {
                var cts_s = new CancellationTokenSource(TimeSpan.FromSeconds(xTimeOutSec));	// time-out for sending
                await _tcp.GetStream().WriteAsync(txFrame.Frame, 0, txFrame.Length, cts_s.Token);
                await _tcp.GetStream().FlushAsync(); // some server does not like Flush() but some other need Flush()
            }
            catch (Exception exMsg)
            {
                _diagMsg.AppendLine("Failed on WriteAsync:");
                _diagMsg.AppendLine(exMsg.Message);
                ret = -3;
            }
            return (ret);
        }

        /// <summary>
        /// A single read may return fewer than xExpectedLength bytes, and 0 means the peer closed.
        /// -4 means timeout; the read then goes on, and the next receive takes its bytes.
        /// xExpectedLength must fit in rxFrame.Frame. GetStream is outside any try, so calling
        /// this unconnected throws.
        /// </summary>
        public async Task<int> ReceiveAsync(ClsDataFrame rxFrame, int xExpectedLength, int xTimeOutSec = 1)
        {
            int ret = 0;

            var cts = new CancellationTokenSource();
            cts.CancelAfter(TimeSpan.FromSeconds(xTimeOutSec));
            var cs = new TaskCompletionSource<object>();
            cts.Token.Register(() => cs.TrySetCanceled());
            if (_readTask == null)
            {
                _readFrame = rxFrame;
                _readTask = _tcp.GetStream().ReadAsync(rxFrame.Frame, 0, xExpectedLength);
            }
            var readTask = _readTask;
            await Task.WhenAny(readTask, cs.Task);
            if (!cs.Task.IsCanceled)
            {
                _readTask = null;
                ret = readTask.Result;
                Array.Copy(_readFrame.Frame, rxFrame.Frame, ret);   // a kept read filled an earlier frame
                rxFrame.Length = ret; // just copy over
            }
            else ret = -4;
            return (ret);
        }
        #endregion


        #region Wrapper2ASync
        /// <summary>
        /// Only a receive timeout leads to another attempt; open or send failures return at once.
        /// Later attempts always reconnect, and so does a call after a receive timeout, lest the
        /// late reply be taken for this one's. With retry = 2, the worst case is about 2 × (1 s
        /// open + 1 s send + 1 s receive) = 6 s. A retry of 0 or less returns 0 without sending.
        /// </summary>
        public async Task<int> SendReceive_OneMsgAsync(ClsDataFrame txFrame, ClsDataFrame rxFrame, int retry = 2)
        {
            int ret = 0;
            for (int i = 0; i < retry; i++)
            {
                if (((i == 0) && (!IsConnected || _readTask != null)) || (i > 0))
                {
                    ret = await OpenChannelAsync(1000);
                    if (ret != 0)
                        return (ret);
                }
                ret = await SendAsync(txFrame, 1);
                if (ret != 0)
                    return (ret);
                ret = await ReceiveAsync(rxFrame, txFrame.Expected_reply_length, 1);
                if (ret >= 0)       // success or failed, no more retry
                    return (ret);
            }
            return (ret);
        }
        #endregion

        #region Public API
        /// <summary>
        /// It is wrapper API for System or synchronuos mode OpenChannel()
		/// It will hang on the OpenChannel until the task request is completed or after specifed time-out.
        /// </summary>
        public string ErrorMsg()
        {
            return (Diag);
        }
        public int OpenChannel()
        {
            // Running on the thread pool keeps the blocking Result from deadlocking on a caller's
            // synchronization context. Errors arrive wrapped in AggregateException.
            var firesult = Task.Run(async () => await OpenChannelAsync(1000).ConfigureAwait(false));
            return (firesult.Result);
        }

        public int CloseChannel()
        {
            int firesult = 0;
            try
            {
                // Disconnect(true) leaves the socket reusable, so OpenChannel can connect again.
                _tcp.Client.Disconnect(true);
            }
            catch
            {
                _diagMsg.AppendLine("Fail to close channel");
                firesult = -1;
            }
            return (firesult);
        }

        public void Dispose()
        {
            _tcp.Dispose();
        }

        public int Send(ClsDataFrame txFrame)
        {
            var firesult = Task.Run(async () => await SendAsync(txFrame).ConfigureAwait(false));
            return (firesult.Result);
        }

        public int SendReceive_OneMessage(ClsDataFrame txFrame, ClsDataFrame rxFrame)
        {
            var firesult = Task.Run(async () => await SendReceive_OneMsgAsync(txFrame, rxFrame).ConfigureAwait(false));
            return (firesult.Result);
        }
        #endregion


    }
}
