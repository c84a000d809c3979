using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace RALVAVIK.Lib.Comm.Channel.TCP
{
    /// <summary>
    /// A TcpClient that can be connected again: each ConnectAsync drops the old connection and
    /// opens a new one; the streams and RemoteAddress are those of the current connection, null
    /// when there is none.
    /// </summary>
    public class ClsTcpClient2
    {
        public TcpClient Socket { get; private set; }
        public Stream ReadStream { get; private set; }
        public Stream WriteStream { get; private set; }

        public string RemoteAddress => Socket != null && Socket.Connected
            ? ((IPEndPoint)Socket.Client.RemoteEndPoint).Address.ToString() : null;

        /// <summary>
        /// Cancelling the token aborts the connect with an OperationCanceledException.
        /// </summary>
        public async Task ConnectAsync(string xHost, int xPort, CancellationToken xToken)
        {
            await DisconnectAsync();
            TcpClient client = new TcpClient();
            using (xToken.Register(() => client.Dispose()))
            {
                try
                {
                    await client.ConnectAsync(xHost, xPort).ConfigureAwait(false);
                }
                catch
                {
                    client.Dispose();
                    if (xToken.IsCancellationRequested) throw new OperationCanceledException(xToken);
                    throw;
                }
            }
            Socket = client;
            ReadStream = WriteStream = client.GetStream();
        }

        public Task DisconnectAsync()
        {
            Socket?.Dispose();
            Socket = null;
            ReadStream = WriteStream = null;
            return Task.CompletedTask;
        }
    }
}
