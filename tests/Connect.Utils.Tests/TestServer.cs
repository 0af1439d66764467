using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

// The tests write files beside the assembly and set the process's environment: one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Connect.Utils.Tests
{
    /// <summary>
    /// A listener on 127.0.0.1 that answers every request with one status and body,
    /// and keeps the request line that it was asked.
    /// </summary>
    internal sealed class TestServer : IDisposable
    {
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);

        public TestServer(int status, string body)
        {
            listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    using (var client = await listener.AcceptTcpClientAsync())
                    using (var stream = client.GetStream())
                    {
                        var reader = new StreamReader(stream, Encoding.ASCII);
                        RequestLine = reader.ReadLine();
                        while (!string.IsNullOrEmpty(reader.ReadLine()))
                        {
                        }

                        var bytes = Encoding.UTF8.GetBytes(body);
                        var head = "HTTP/1.1 " + status + " X\r\nContent-Type: application/json\r\nContent-Length: "
                            + bytes.Length + "\r\nConnection: close\r\n\r\n";
                        await stream.WriteAsync(Encoding.ASCII.GetBytes(head));
                        await stream.WriteAsync(bytes);
                    }
                }
            });
        }

        public string Uri => "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;

        public string RequestLine { get; private set; }

        public void Dispose()
        {
            listener.Stop();
        }
    }
}
