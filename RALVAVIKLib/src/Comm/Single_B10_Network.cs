using System.Collections.Generic;
using System.Threading;
using RALVAVIK.Lib.Comm.Channel;
using RALVAVIK.Lib.Comm.Channel.TCP;
using RALVAVIK.Lib.Comm.Modbus;
using RALVAVIK.Lib.Devices;

namespace RALVAVIK.Lib.Comm
{
    /// <summary>
    /// The link to one B10 (Modbus slave 1) over a TCP_Channel. A background loop sends the commands
    /// queued by AppendCmd first, else the next poll, and stores each reply in B10A.Registers;
    /// XErrorCount counts the results of every message.
    /// </summary>
    public class Single_B10_Network
    {
        // pause between messages while no command waits
        private const int C_PollInterval_ms = 200;

        private TCP_Channel _channel;
        private readonly Queue<ClsDataFrame> _cmdQueue = new Queue<ClsDataFrame>();
        private readonly PollingBuffer _polls = new PollingBuffer();
        private readonly AutoResetEvent _wake = new AutoResetEvent(false);
        private volatile bool _paused;
        private volatile string _remoteAddr;
        private volatile int _remotePort;

        public DL_B10A B10A { get; } = new DL_B10A(1);
        public CommErrorCounts XErrorCount { get; } = new CommErrorCounts();

        public ChannelStatus XChannelStatus =>
            _channel != null && _channel.IsConnected ? ChannelStatus.connected : ChannelStatus.disconnected;

        /// <summary>
        /// Setting the address or port moves the link there before its next message and restarts
        /// the after-switch error count.
        /// </summary>
        public string XRemoteAddr
        {
            get => _remoteAddr;
            set { _remoteAddr = value; XErrorCount.SwitchRemote(); _wake.Set(); }
        }
        public int XRemotePort
        {
            get => _remotePort;
            set { _remotePort = value; XErrorCount.SwitchRemote(); _wake.Set(); }
        }

        public Single_B10_Network(string addr, int port)
        {
            _remoteAddr = addr;
            _remotePort = port;
            foreach (ClsDataFrame poll in B10A.Polling_cmd())
                _polls.Add(new Modbus_dataFrame { DataFrame = poll });
            new Thread(Run) { IsBackground = true, Name = "Single_B10_Network" }.Start();
        }

        public void PausePolling()
        {
            _paused = true;
        }

        public void ResumePolling()
        {
            _paused = false;
            _wake.Set();
        }

        public void AppendCmd(ClsDataFrame xCmd)
        {
            lock (_cmdQueue) _cmdQueue.Enqueue(xCmd);
            _wake.Set();
        }

        private void Run()
        {
            // the channel connects on creation, so it is made here rather than on the caller's thread
            _channel = new TCP_Channel(_remoteAddr, _remotePort);
            while (true)
            {
                if (_paused)
                {
                    _wake.WaitOne();
                    continue;
                }
                if (_channel.XRemoteAddr != _remoteAddr) _channel.XRemoteAddr = _remoteAddr;
                if (_channel.XRemotePort != _remotePort) _channel.XRemotePort = _remotePort;

                ClsDataFrame tx;
                lock (_cmdQueue) tx = _cmdQueue.Count > 0 ? _cmdQueue.Dequeue() : _polls.NextItem.DataFrame;
                ClsDataFrame rx = new ClsDataFrame(256);
                int ret = _channel.SendReceive_OneMessage(tx, rx);
                XErrorCount.XUpdate(ret);
                if (ret == tx.Expected_reply_length)
                    B10A.ProcessReply(tx, rx);

                int waiting;
                lock (_cmdQueue) waiting = _cmdQueue.Count;
                if (waiting == 0) _wake.WaitOne(C_PollInterval_ms);
            }
        }
    }
}
