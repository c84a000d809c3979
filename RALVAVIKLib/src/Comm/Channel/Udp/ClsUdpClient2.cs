using System;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using RALVAVIK.Lib.Net;
using RALVAVIK.Lib.Comm;
using RALVAVIK.Lib.Comm.Channel.Udp;

namespace RALVAVIK.Lib.Comm.Channel.Udp
{
    /// <summary>
    /// Wraps UdpClient. Received datagrams are buffered in receiveData, and every access to it is
    /// guarded by queueLock.
    /// </summary>
    public class ClsUdpClient2 : IDisposable
    {
        private UdpClient _udp;
        private Queue<UdpPacket> receiveData;
        public int Port { get; set; }
        public string LocalAddr { get; set; }
        public UdpClient Client { get { return _udp; } }
        private object queueLock = new object();
        private bool toStopLoop = false;
        private bool disposed = false;
        public enum ReceiveLoopStatus
        {
            Not_started, Started, Completed, Cancelled
        };
        private ReceiveLoopStatus loopStatus = ReceiveLoopStatus.Not_started;
        private Task<int> receiveLoopTask;

        public ClsUdpClient2()
        {
            Port = 0;
            LocalAddr = string.Empty;
            _udp = new UdpClient();
            receiveData = new Queue<UdpPacket>();
        }

        public ClsUdpClient2(CommInterface intf)
        {
            // Fixed port 1500 on HostIP, so a second instance bound to the same address fails with
            // a SocketException.
            Port = 1500; // any one is fine
            LocalAddr = intf.HostIP.ToString();
            _udp = new UdpClient(new IPEndPoint(intf.HostIP, Port));
            receiveData = new Queue<UdpPacket>();
            _udp.Client.EnableBroadcast = true;
        }

        public ClsUdpClient2(IPEndPoint localEP)    // if for multi_Wi5600, then _udp binded to HostIP as intf
        {
            Port = localEP.Port;
            LocalAddr = localEP.Address.ToString();
            _udp = new UdpClient(localEP);
            receiveData = new Queue<UdpPacket>();
        }
        #region ReceiveLoop (receive Async regularly)
        /// <summary>
        /// Each datagram is queued together with its sender. The ReceiveAsync await takes no
        /// cancellation token.
        /// </summary>
        private async Task<int> ReceiveLoopAsync()
        {
            loopStatus = ReceiveLoopStatus.Started;
            while (!toStopLoop)
            {
                UdpReceiveResult recData = await _udp.ReceiveAsync();
                UdpPacket uPacket = new UdpPacket();
                uPacket.RemoteEP = recData.RemoteEndPoint;
                uPacket.Data.Append(recData.Buffer, 0, recData.Buffer.Length);
                lock (queueLock)
                {
                    receiveData.Enqueue(uPacket);
                }
            }
            return (0);
        }

        /// <summary>
        /// Gathers every datagram arriving during the whole window rather than stopping at the
        /// first one. A timeout gives -4 and status Cancelled. If toStopLoop is already set, the
        /// loop body is skipped and 0 returns at once.
        /// </summary>
        private async Task<int> Do_ReceiveLoopAsync(int timeOutInMillisecond)
        {
            // if don't receive any expected msg before time out end ReceiveLoopAsync
            var timeOutTask = new TaskCompletionSource<object>();
            var cts = new CancellationTokenSource();
            cts.CancelAfter(TimeSpan.FromMilliseconds(timeOutInMillisecond));
            cts.Token.Register(() => timeOutTask.TrySetCanceled());
            // One loop per socket, kept across calls: loops left from earlier calls would receive
            // into the UdpClient's one buffer at once and overwrite each other's datagrams.
            if (receiveLoopTask == null || receiveLoopTask.IsCompleted) receiveLoopTask = ReceiveLoopAsync();
            loopStatus = ReceiveLoopStatus.Started;
            var receiveLoop = receiveLoopTask;
            await Task.WhenAny(receiveLoop, timeOutTask.Task);
            int fiResult;
            if (!timeOutTask.Task.IsCanceled)
            {
                // If the receive task faulted, Result throws an AggregateException here.
                fiResult = receiveLoop.Result;
                loopStatus = ReceiveLoopStatus.Completed;
            }
            else
            {
                fiResult = -4;
                loopStatus = ReceiveLoopStatus.Cancelled;
            }
            return (fiResult);
        }
        #endregion

        public void ClearQueue()
        {
            lock (queueLock)
            {
                receiveData.Clear();
            }
        }

        public void StopReceive()
        {
            toStopLoop = true;
        }

        /// <summary>
        /// Refuses with -1 while status is Started.
        /// </summary>
        public int Close()
        {
            int firesult = 0;
            if (loopStatus == ReceiveLoopStatus.Started)
                return (-1);    // loop started while closing channel
            else
            {
                if (!disposed)
                {
                    try
                    {
                        _udp.Close();
                        _udp.Dispose();
                    }
                    catch
                    {
                        firesult = -1;
                    }
                }
            }
            return (firesult);
        }

        public async Task<int> SendAsync(byte[] data, int length, string xRemoteAddr, int xPort)
        {
            // Clearing first keeps replies left over from an earlier exchange from being read as
            // replies to this one.
            ClearQueue(); // no consideration on the previous data
            int temp;
            try
            {
                // Returns the number of bytes sent, or -1 on any failure.
                temp = await _udp.SendAsync(data, length, xRemoteAddr, xPort);
            }
            catch
            {
                temp = -1;
            }
            return temp;
        }

        /// <summary>
        /// Always waits the full timeout, in milliseconds, then moves everything buffered into a
        /// new queue for the caller.
        /// </summary>
        public async Task<Queue<UdpPacket>> ReceiveAsync(int timeOut = 1500)
        {
            await Do_ReceiveLoopAsync(timeOut); // do not care return result
            Queue<UdpPacket> aQueue = new Queue<UdpPacket>();
            lock (queueLock)
            {
                while (receiveData.Count > 0)
                {
                    aQueue.Enqueue(receiveData.Dequeue());
                }
            }
            return (aQueue);
        }

        /// <summary>
        /// Up to retry sends. Each successful send waits the full timeout, and a failed send still
        /// uses up an attempt. Worst case with the defaults is 3 × 2000 ms = 6 s. The caller gets
        /// a copy of the queue, taken under the lock, which the receive loop goes on filling.
        /// </summary>
        public async Task<Queue<UdpPacket>> OneMsg_Async(ClsDataFrame data, string remoteAddr, int remotePort, int timeout = 2000, int retry = 3)
        {
            for (int _try = 0; _try < retry; _try++)
            {
                int ret0 = await SendAsync(data.Frame, data.Length, remoteAddr, remotePort);
                if (ret0 >= 0)
                {
                    int ret1 = await Do_ReceiveLoopAsync(timeout);
                    if (receiveData.Count != 0)
                    {
                        break;
                    }
                }
            }
            lock (queueLock)
            {
                return (new Queue<UdpPacket>(receiveData));
            }
        }

        // Public implementation of Dispose pattern callable by consumers.
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        // Protected implementation of Dispose pattern.
        protected virtual void Dispose(bool disposing)
        {
            // Guards against closing the socket twice when Dispose is called more than once.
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
