/*
 * Runs a minimal HTTP forward proxy on the loopback interface for tests: the constructor binds a
 * free port and starts an accept loop, and each connection is relayed on its own task. Relay reads
 * the request head, records the target's path and query in Requests, rewrites the absolute request
 * URI to a plain path, forces Connection: close, and then pipes bytes both ways until the server
 * closes. Dispose stops the listener, which ends the accept loop.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace DataPlus.Tests.DataPlusEngine.Support
{
    /// <summary>
    /// A tiny HTTP proxy on 127.0.0.1: records the path of each request that passes through it and relays it.
    /// </summary>
    public sealed class ProxyListener : IDisposable
    {
        /// <summary>
        /// Port 0 lets the operating system choose a free port, so parallel tests do not collide;
        /// the real port is read back after Start.
        /// </summary>
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);

        public ProxyListener()
        {
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            // The loop is started without awaiting so the constructor returns at once.
            Task.Run(Loop);
        }

        public int Port { get; }

        /// <summary>
        /// Paths are enqueued from relay tasks on other threads, hence the concurrent queue.
        /// </summary>
        public ConcurrentQueue<string> Requests { get; } = new ConcurrentQueue<string>();

        public void Dispose() => _listener.Stop();

        private async Task Loop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    // Once Dispose stops the listener, this accept throws and the loop exits
                    // quietly.
                    client = await _listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Relay(client));
            }
        }

        private async Task Relay(TcpClient client)
        {
            using (client)
            using (TcpClient server = new TcpClient())
            {
                NetworkStream fromClient = client.GetStream();
                StringBuilder head = new StringBuilder();
                // Reads one byte at a time until the blank line that ends the headers, so no body
                // bytes are taken from the stream before they are relayed; each byte becomes one
                // char.
                while (!head.ToString().EndsWith("\r\n\r\n"))
                {
                    int next = fromClient.ReadByte();
                    // The client closed before sending a full head, so nothing is recorded or
                    // forwarded.
                    if (next == -1)
                        return;
                    head.Append((char)next);
                }

                string[] lines = head.ToString().Split("\r\n", StringSplitOptions.RemoveEmptyEntries);
                string[] requestLine = lines[0].Split(' ');
                Uri target = new Uri(requestLine[1]);
                Requests.Enqueue(target.PathAndQuery);

                // Rebuilds the head with the path-only form ("GET /a.htm?x=1 HTTP/1.1"), drops the
                // client's connection headers and appends Connection: close so the server ends the
                // response by closing the socket.
                string relayed = requestLine[0] + " " + target.PathAndQuery + " " + requestLine[2] + "\r\n"
                    + string.Concat(lines.Skip(1).Where(line => !line.StartsWith("Proxy-Connection", StringComparison.OrdinalIgnoreCase)
                        && !line.StartsWith("Connection", StringComparison.OrdinalIgnoreCase)).Select(line => line + "\r\n"))
                    + "Connection: close\r\n\r\n";

                await server.ConnectAsync(target.Host, target.Port);
                NetworkStream toServer = server.GetStream();
                await toServer.WriteAsync(Encoding.ASCII.GetBytes(relayed));
                // Any request body is copied in the background; the continuation reads the
                // exception so a failed copy is observed instead of left unhandled.
                _ = fromClient.CopyToAsync(toServer).ContinueWith(copy => copy.Exception);
                // Response bytes flow back until the server closes, after which both clients are
                // disposed.
                await toServer.CopyToAsync(fromClient);
            }
        }
    }
}
