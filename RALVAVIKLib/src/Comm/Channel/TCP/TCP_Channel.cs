/*
 * Carries request frames over one TCP connection and pulls the matching reply out of the returned
 * byte stream. Open, close, send and send-receive each have an async form that returns an int code
 * (0 for success, a negative value per failing step) and a blocking wrapper around it.
 * SendReceive_OneMsgAsync reconnects when needed, sends, and then calls ReceiveAsync. ReceiveAsync
 * feeds socket segments into a ring buffer until SkimMessage finds a reply aligned to the request.
 * Open, close, send and receive each report their code to the shared _errCount, and failure text
 * accumulates in _diagMsg.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;

namespace RALVAVIK.Lib.Comm.Channel.TCP
{
    public class TCP_Channel : I_Channel
    {
        /// <summary>
        /// The single connection wrapper shared by every operation; OpenChannelAsync reconnects
        /// through it rather than replacing it.
        /// </summary>
        ClsTcpClient2 _tcp = new ClsTcpClient2();
        /// <summary>
        /// Failure messages are appended and never cleared in this class, so ErrorMsg and Diag
        /// return the whole history.
        /// </summary>
        StringBuilder _diagMsg = new StringBuilder();
        /// <summary>
        /// Receives the result code of each async step; its ErrorMsg count decides when
        /// SendReceive_OneMsgAsync forces a reconnect.
        /// </summary>
        CommErrorCounts _errCount = new CommErrorCounts();
        /// <summary>
        /// Persists between receives, so bytes left over after one reply, or a reply split over
        /// segments, stay available for the next SkimMessage.
        /// </summary>
        ClsRoundRibbonBuffer _rxBuffer = new ClsRoundRibbonBuffer(4096);
        // A read still running when its receive timed out, and the frame it fills.
        Task<int> _readTask;
        /// <summary>
        /// Scratch frame that every socket read fills before its bytes are appended to _rxBuffer; a
        /// pending _readTask is still writing into it.
        /// </summary>
        ClsDataFrame _readFrame = new ClsDataFrame(256);
        string _remoteAddr;
        int _remotePort;
        /// <summary>
        /// Reconnect threshold: an error count of 4 or more makes SendReceive_OneMsgAsync reopen
        /// the channel before sending.
        /// </summary>
        private const int C_MaxError = 3;

        public string XRemoteAddr { get => _remoteAddr;
            set
            {
                _remoteAddr = value;
                // The setter blocks until the connect attempt finishes, which can take about two
                // seconds on a timeout (one-second token plus one-second pause).
                OpenChannel();
            } }
        public int XRemotePort { get => _remotePort;
            set
            {
                _remotePort = value;
                OpenChannel();
            } }

        /// <summary>
        /// Returns null rather than _rxBuffer; received bytes are reachable only through
        /// ReceiveAsync and SkimMessage.
        /// </summary>
        public ClsRoundRibbonBuffer RxBuffer => null;

        public string Diag => _diagMsg.ToString();

        /// <summary>
        /// Each property setter connects, so construction makes three connect attempts, and the
        /// first one runs while the port is still 0.
        /// </summary>
        public TCP_Channel(string remoteAddr, int remotePort)
        {
            XRemoteAddr = remoteAddr;
            XRemotePort = remotePort;
            OpenChannel();
        }

        /// <summary>
        /// Judged only by _tcp.RemoteAddress being non-empty; any exception while reading it counts
        /// as not connected.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                bool ret = false;
                try
                {
                    ret = (_tcp.RemoteAddress != null && _tcp.RemoteAddress.Length > 0);
                }
                catch
                {
                    ret = false;
                }
                return ret;
            }
        }

        /// <summary>
        /// Finds this socket's local endpoint among the machine's active TCP connections.
        /// SingleOrDefault throws if more than one entry matches, and Unknown is returned when none
        /// does.
        /// </summary>
        public TcpState GetState
        {   get
            {
                TcpConnectionInformation tcpConnInfo = IPGlobalProperties.GetIPGlobalProperties()
                  .GetActiveTcpConnections()
                  .SingleOrDefault(x => x.LocalEndPoint.Equals(_tcp.Socket.Client.LocalEndPoint));

                return tcpConnInfo != null ? tcpConnInfo.State : TcpState.Unknown;
            }
        }

        /// <summary>
        /// Returns 0 once DisconnectAsync completes, or -1 with a logged message if it throws.
        /// </summary>
        public async Task<int> CloseChannelAsync(int xTimeOutSec = 1)
        {
            int ret;
            try
            {
                await _tcp.DisconnectAsync();
                ret = 0;
            }
            catch 
            {
                _diagMsg.AppendLine("Fail to close channel");
                ret = -1;
            }

            _errCount.XUpdate(ret);
            return ret;
        }

        /// <summary>
        /// The connect is bounded by a token that cancels after xTimeOutSec seconds. It returns 0
        /// on success, -5 after a timeout plus a one-second pause, and -2 for any other error,
        /// whose message is logged.
        /// </summary>
        public async Task<int> OpenChannelAsync(int xTimeOutSec=1)
        {
            int ret;
            _readTask = null;   // it reads the connection being replaced
            try
            {
                await _tcp.ConnectAsync(XRemoteAddr, XRemotePort, new CancellationTokenSource(TimeSpan.FromSeconds(xTimeOutSec)).Token);
                ret = 0;
            }
            catch (OperationCanceledException )
            {
                await Task.Delay(1000);
                ret = -5; // just wait for 1 second and then return error
            }
            catch (Exception ex)
            {
                _diagMsg.AppendLine("Failed on ConnectAsync:");
                _diagMsg.AppendLine(ex.Message);
                ret = -2;
            }

            _errCount.XUpdate(ret);
            return ret;
        }

        /// <summary>
        /// The write is cancelled after xTimeOutSec seconds, but FlushAsync runs without that
        /// token; any exception gives -3.
        /// </summary>
        public async Task<int> SendAsync(ClsDataFrame txFrame, int xTimeOutSec = 1)
        {
            int ret = 0;
            try
            {
                var cts_s = new CancellationTokenSource(TimeSpan.FromSeconds(xTimeOutSec));
                await _tcp.WriteStream.WriteAsync(txFrame.Frame, 0, txFrame.Length, cts_s.Token);
                await _tcp.WriteStream.FlushAsync();

            }
            catch (Exception ex)
            {
                _diagMsg.AppendLine("Failed on WriteAsync:");
                _diagMsg.AppendLine(ex.Message);
                ret = -3;
            }

            _errCount.XUpdate(ret);
            return ret;
        }

        /// <summary>
        /// Returns the reply length on success, -4 when no reply is found before the peer closes or
        /// time runs out, and -6 on an exception.
        /// </summary>
        public async Task<int> ReceiveAsync(ClsDataFrame txFrame, ClsDataFrame rxFrame, int xExpectedLength, int xTimeOutSec = 2)
        {
            int ret = 0;
            ClsDataFrame tempFrame = _readFrame;
            try
            {
                var cts_r = new CancellationTokenSource(TimeSpan.FromSeconds(xTimeOutSec));
                var cts = new CancellationTokenSource();
                cts.CancelAfter(TimeSpan.FromSeconds(3));
                // cs turns cancelled when the fixed three seconds expire, giving WhenAny a task to
                // race every read against.
                var cs = new TaskCompletionSource<object>();
                cts.Token.Register(() => cs.TrySetCanceled());

                // A reply may come in several segments: reads go on until SkimMessage finds it,
                // the peer closes or the three seconds are up.
                do
                {
                    // The read has no token, so after the three-second timeout it keeps running;
                    // it is kept, and the next receive takes its bytes.
                    var readTask = _readTask ?? _tcp.ReadStream.ReadAsync(tempFrame.Frame, 0, tempFrame.MaxFrameSize);
                    // Cleared so a carried-over read is consumed only once; it is stored again
                    // below if this read also outlives the timeout.
                    _readTask = null;

                    // WhenAny does not throw for a faulted read; the fault surfaces at
                    // readTask.Result and lands in the catch as -6.
                    await Task.WhenAny(readTask, cs.Task);
                    if (!cs.Task.IsCanceled)
                    {
                        // A read of 0 bytes appends nothing and SkimMessage then finds no reply
                        // unless a full reply is already buffered.
                        ret = readTask.Result;
                        tempFrame.Length = ret;
                        _rxBuffer.Append(tempFrame);
                        // On success SkimMessage returns the positive reply length, which ends the
                        // loop.
                        ret = SkimMessage(_rxBuffer, txFrame,rxFrame);
                        if (ret < 0) ret = -4;  // no reply: a receive failure, not -1 (close)
                    }
                    else
                    {
                        // This read still writes into _readFrame, so the next ReceiveAsync must
                        // reuse that same frame.
                        _readTask = readTask;
                        ret = -4;
                    }
                } while (ret == -4 && tempFrame.Length > 0 && !cs.Task.IsCanceled);
            }
            catch
            {
                // Faulted reads and the exceptions rethrown by SkimMessage both end up here as -6.
                ret = -6;
            }

            _errCount.XUpdate(ret);
            return ret;
        }


        /// <summary>
        /// Reconnects first if there is no remote address or the error count exceeds C_MaxError. An
        /// open or send failure returns its code at once and nothing is received; for example, a
        /// count of 4 on a live link still reconnects before sending.
        /// </summary>
        public async Task<int> SendReceive_OneMsgAsync(ClsDataFrame txFrame, ClsDataFrame rxFrame)
        {
            try
            {
                if (!IsConnected || _errCount.ErrorMsg > C_MaxError)
                {
                    var ret =  await OpenChannelAsync(1);
                    if (ret != 0)
                        return ret;
                }
               var ret1 = await SendAsync(txFrame,1);
                if (ret1 != 0)
                    return ret1;

                return await ReceiveAsync(txFrame, rxFrame,txFrame.Expected_reply_length,2);
            }
            catch
            {
                return -6;
            }
        }


        public string ErrorMsg()
        {
             return Diag;
        }

        /// <summary>
        /// Each blocking wrapper runs its async method on the thread pool and waits on .Result. A
        /// full send-receive can hold the caller for several seconds: about two for a failed
        /// reconnect, one for the write and three for the reply.
        /// </summary>
        public int OpenChannel()
        {
            var ta = Task.Run(async () => await OpenChannelAsync(1).ConfigureAwait(false));
            return ta.Result;
        }

        public int CloseChannel()
        {
            var ta = Task.Run(async () => await CloseChannelAsync(1).ConfigureAwait(false));
            return ta.Result;
        }

        public int Send(ClsDataFrame txFrame)
        {
            var ta = Task.Run(async () => await SendAsync(txFrame,1).ConfigureAwait(false));
            return ta.Result;
        }

        public int SendReceive_OneMessage(ClsDataFrame txFrame, ClsDataFrame rxFrame)
        {
            var ta = Task.Run(async () => await SendReceive_OneMsgAsync(txFrame, rxFrame).ConfigureAwait(false));
            return ta.Result;
        }

        /// <summary>
        /// While at least Expected_reply_length bytes are buffered, drops one byte at a time until
        /// the head matches the request's first two bytes and Modbus_validReply accepts the peeked
        /// frame. It then consumes that many bytes into rxFrame and returns the length; otherwise
        /// it clears rxFrame and returns -1. Non-Modbus types accept whatever is at the head.
        /// </summary>
        public int SkimMessage(ClsRoundRibbonBuffer rxBuffer, ClsDataFrame txFrame, ClsDataFrame rxFrame)
        {
            int ret = -1;
            Modbus.Modbus_dataFrame dataFrame = new Modbus.Modbus_dataFrame();
            bool success = false;
            while (!success)
            {
                // Too few bytes: stop and keep them for the next read. For example, expecting 7
                // bytes with 5 buffered returns -1 and leaves the 5 in place.
                if (rxBuffer.Length < txFrame.Expected_reply_length)
                {
                    break;
                }

                switch (txFrame.DataFrameType)
                {
                    case DataFrameType.Modbus:
                        // if the first character is zero, we match only if the second matches
                        // The device sometimes put the device address on the first character                      
                        if (txFrame.Frame[0] == 0)
                        {
                            if (rxBuffer.Peek(1) != txFrame.Frame[1])
                            {
                                rxBuffer.Skip(1);
                                continue;
                            }
                        }
                        else if (rxBuffer.Peek(0) != txFrame.Frame[0] || rxBuffer.Peek(1) != txFrame.Frame[1])
                        {
                            rxBuffer.Skip(1);
                            continue;
                        }

                        try
                        {
                            // Peek copies without consuming, so a failed validation can still skip
                            // a single byte and retry from the next offset.
                            rxBuffer.Peek(dataFrame.DataFrame,txFrame.Expected_reply_length);
                        }
                        catch(Exception e)
                        {
                            StringBuilder sb = new StringBuilder();
                            sb.AppendLine("SkimMessage: read rxBuffer");
                            sb.AppendLine("rxBuffer: " + rxBuffer.PtrStatus);
                            sb.AppendLine("serialReceive: exception: xRead:" + e.Message);

                            // Rethrown with the buffer pointer status; ReceiveAsync maps it to -6.
                            throw new Exception(sb.ToString());
                        }

                        success = dataFrame.Modbus_validReply(txFrame);
                        if (!success)
                        {
                            rxBuffer.Skip(1);
                            continue;
                        }

                        break;

                    default:
                        success = true;
                        break;
                }
            }

            if (success)
            {
                try
                {
                    // Consumes exactly the reply length; any bytes after it stay buffered for the
                    // next call.
                    rxBuffer.Read(rxFrame, txFrame.Expected_reply_length);
                    ret = txFrame.Expected_reply_length;
                }
                catch (Exception e)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("SkimMessage: read rxBuffer");
                    sb.AppendLine("rxBuffer: " + rxBuffer.PtrStatus);
                    sb.AppendLine("serialReceive: exception: xRead:" + e.Message);

                    throw new Exception(sb.ToString());
                }

            }
            else
            {
                rxFrame.Clear();  // make sure that no partial content in the frame
            }
            return ret;
        }


    }
}
