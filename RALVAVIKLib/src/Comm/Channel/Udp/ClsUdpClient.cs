/*
 * Sends datagrams and collects replies through one long-running receive loop per socket, which
 * wraps each incoming datagram in a UdpPacket and queues it under queueLock. SendAsync empties
 * that queue before each send, so the packets a caller later gets arrived after its own send
 * started. ReceiveAsync and OneMsg_Async then wait a fixed window through Do_ReceiveLoopAsync and
 * either drain the queue or copy it. The loop stops only when StopReceive has been called and one
 * more datagram arrives, so most waits end by timeout.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using RALVAVIK.Lib.Net;
using RALVAVIK.Lib.Comm;
using Lib.Comm.Modbus.Bxn;

namespace RALVAVIK.Lib.Comm.Channel.Udp
{
    public class ClsUdpClient
    {
        private UdpClient _udp;
        private Queue<UdpPacket> receiveData;
        public int Port { get; set; }
        public string LocalAddr { get; set; }
        public UdpClient Client { get { return _udp; } }
        private object queueLock = new object();
        private bool toStopLoop = false;
        public enum ReceiveLoopStatus
        {
            Not_started, Started, Completed, Cancelled
        };
        private ReceiveLoopStatus loopStatus = ReceiveLoopStatus.Not_started;
        private Task<int> receiveLoopTask;

        public ClsUdpClient()
        {
            Port = 0;
            LocalAddr = string.Empty;
            _udp = new UdpClient();
            receiveData = new Queue<UdpPacket>();
        }

        public ClsUdpClient(CommInterface intf)
        {
            Port = 0; // any one is fine
            LocalAddr = intf.HostIP.ToString();
            // Port 0 lets the OS pick a free local port; the Port property still reads 0
            // afterwards.
            _udp = new UdpClient(new IPEndPoint(intf.HostIP, Port));
            receiveData = new Queue<UdpPacket>();
        }

        public ClsUdpClient(IPEndPoint localEP)    // if for multi_Wi5600, then _udp binded to HostIP as intf
        {
            Port = localEP.Port;
            LocalAddr = localEP.Address.ToString();
            _udp = new UdpClient(localEP);
            receiveData = new Queue<UdpPacket>();
        }
        #region ReceiveLoop (receive Async regularly)
        private async Task<int> ReceiveLoopAsync()
        {
            loopStatus = ReceiveLoopStatus.Started;
            while (!toStopLoop)
            {
                // This await lasts until a datagram arrives, so toStopLoop is checked only between
                // datagrams and StopReceive takes effect after the next one.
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
            // Set even when an already running loop is reused, so Close sees Started, and refuses
            // with -1, only while a caller is inside this wait.
            loopStatus = ReceiveLoopStatus.Started;
            var receiveLoop = receiveLoopTask;
            // Usually ends by the timer, because the loop rarely finishes; with 1500 ms this
            // returns -4 after about 1.5 s, and whatever arrived meanwhile stays queued.
            await Task.WhenAny(receiveLoop, timeOutTask.Task);
            int fiResult;
            if (!timeOutTask.Task.IsCanceled)
            {
                // Safe to read Result here, since WhenAny ended because the loop task had
                // finished.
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

        public int Close()
        {
            int firesult = 0;
            if (loopStatus == ReceiveLoopStatus.Started)
                return (-1);    // loop started while closing channel
            else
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
            return (firesult);
        }

        public async Task<int> SendAsync(byte[] data, int length, string xRemoteAddr, int xPort)
        {
            // Clearing first drops late replies to earlier requests, which would otherwise be
            // taken as answers to this one.
            ClearQueue(); // no consideration on the previous data
            int temp = 0;
            try
            {
                // On success this is the number of bytes sent; any exception becomes -1.
                temp = await _udp.SendAsync(data, length, xRemoteAddr, xPort);
            }
            catch
            {
                temp = -1;
            }
            return temp;
        }

        /// <summary>
        /// Always waits the full timeout, then moves every queued packet into a new queue, leaving
        /// the shared queue empty.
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
        /// Up to retry sends, each waiting the full timeout; defaults give at most 6 s. The
        /// caller gets a copy of the queue, taken under the lock, which the receive loop goes on
        /// filling.
        /// </summary>
        public async Task<Queue<UdpPacket>> OneMsg_Async(ClsDataFrame data, string remoteAddr, int remotePort, int timeout = 2000, int retry = 3)
        {
            // Each attempt re-sends, and SendAsync clears the queue first; the loop ends at the
            // first attempt whose wait leaves a packet queued. With retry 0, nothing is sent and
            // the current queue is copied.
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
                // Unlike ReceiveAsync, this leaves the shared queue filled; the next SendAsync or
                // ClearQueue empties it.
                return (new Queue<UdpPacket>(receiveData));
            }
        }
    }
}
