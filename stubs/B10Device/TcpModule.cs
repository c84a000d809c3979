using System.Net;
using System.Net.Sockets;
using RALVAVIK.Lib.Comm;

namespace B10Device
{
    /// <summary>
    /// Stands for the module's TCP server side: takes several connections at once and passes each
    /// burst of bytes to the B10 as one raw Modbus RTU frame (no MBAP header), then sends back its
    /// answer. Prints each request and answer.
    /// </summary>
    public class TcpModule
    {
        private readonly B10Controller _b10;
        private readonly TcpListener _listener;
        private readonly List<TcpClient> _clients = new List<TcpClient>();

        public TcpModule(B10Controller xB10, IPAddress xAddress, int xPort)
        {
            _b10 = xB10;
            _listener = new TcpListener(xAddress, xPort);
        }

        /// <summary>
        /// The port listened on (the one the system chose when 0 was given).
        /// </summary>
        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public void Start()
        {
            _listener.Start();
            _ = AcceptAsync();
        }

        /// <summary>
        /// Stops listening and ends the connections it serves, as a module switched off.
        /// </summary>
        public void Stop()
        {
            _listener.Stop();
            lock (_clients) foreach (TcpClient c in _clients) c.Client.Shutdown(SocketShutdown.Both);
        }

        private async Task AcceptAsync()
        {
            while (true)
            {
                TcpClient client;
                try { client = await _listener.AcceptTcpClientAsync(); }
                catch (Exception) { return; }  // stopped
                _ = ServeAsync(client);
            }
        }

        private async Task ServeAsync(TcpClient xClient)
        {
            string who = xClient.Client.RemoteEndPoint.ToString();
            Console.WriteLine($"{who} connected");
            lock (_clients) _clients.Add(xClient);
            using (xClient)
            {
                NetworkStream stream = xClient.GetStream();
                byte[] buf = new byte[256];
                try
                {
                    int n;
                    while ((n = await stream.ReadAsync(buf)) > 0)
                    {
                        Console.WriteLine($"{who} request: {new ClsDataFrame(buf, n).HexSpaceString}");
                        byte[] answer = _b10.Answer(buf, n);
                        Console.WriteLine($"{who} answer:  {(answer == null ? "none" : new ClsDataFrame(answer).HexSpaceString)}");
                        if (answer != null) await stream.WriteAsync(answer);
                    }
                }
                catch (IOException) { }
                lock (_clients) _clients.Remove(xClient);
            }
            Console.WriteLine($"{who} closed");
        }
    }
}
