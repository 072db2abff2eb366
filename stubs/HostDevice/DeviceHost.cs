// Stand-in for the home controller (the host device), not the controller: its TCP command port,
// its UDP discovery answer and its HTTP side, all on 127.0.0.1 only.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Commun;

namespace HostDevice
{
    /// <summary>
    /// Listens on loopback; port 0 takes a free port (the tests start it so, in-process).
    /// </summary>
    public class DeviceHost : IDisposable
    {
        /// <summary>The discovery request (DeviceOrderCode.LoginDeviceCode).</summary>
        public const string AskCode = "*HA*V1*ASK*ALL*CLIENT*CRC#";

        private const string AesKey = "0123456789012345";

        private readonly HostOptions options;
        private HostState state;
        private TcpListener tcp;
        private UdpClient udp;
        private HostHttp http;
        private volatile bool stopped;
        private readonly List<TcpClient> clients = new List<TcpClient>();
        // Connections that send plain text (CommonHelper's) get the state pushes.
        private readonly List<NetworkStream> listeners = new List<NetworkStream>();

        public int TcpPort { get; private set; }
        public int UdpPort { get; private set; }
        public int HttpPort { get; private set; }

        public DeviceHost(HostOptions options)
        {
            this.options = options;
        }

        public void Start()
        {
            tcp = new TcpListener(IPAddress.Loopback, options.TcpPort);
            tcp.Start();
            TcpPort = ((IPEndPoint)tcp.LocalEndpoint).Port;
            udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, options.UdpPort));
            UdpPort = ((IPEndPoint)udp.Client.LocalEndPoint).Port;
            state = new HostState(options, TcpPort);
            http = new HostHttp(options, state);
            HttpPort = http.Start(options.HttpPort);
            Run(AcceptLoop);
            Run(DiscoveryLoop);
        }

        public void Dispose()
        {
            stopped = true;
            tcp.Stop();
            udp.Close();
            http.Stop();
            lock (clients)
            {
                clients.ForEach(c => c.Close());
            }
        }

        private static void Run(ThreadStart work)
        {
            new Thread(work) { IsBackground = true }.Start();
        }

        private void AcceptLoop()
        {
            while (!stopped)
            {
                try
                {
                    TcpClient client = tcp.AcceptTcpClient();
                    lock (clients)
                    {
                        clients.Add(client);
                    }
                    Run(() => Serve(client));
                }
                catch (Exception)
                {
                }
            }
        }

        private void Serve(TcpClient client)
        {
            NetworkStream stream = client.GetStream();
            List<byte> pending = new List<byte>();
            byte[] buffer = new byte[4096];
            try
            {
                int count;
                while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    pending.AddRange(buffer.Take(count));
                    bool framed;
                    string message;
                    while ((message = NextMessage(pending, out framed)) != null)
                    {
                        lock (listeners)
                        {
                            if (!framed && !listeners.Contains(stream)) listeners.Add(stream);
                        }
                        string push;
                        Write(stream, state.Handle(message, out push));
                        if (push != null)
                        {
                            // Apart from the reply, so that CommonHelper reads them one by one.
                            Thread.Sleep(100);
                            NetworkStream[] targets;
                            lock (listeners)
                            {
                                targets = listeners.ToArray();
                            }
                            foreach (NetworkStream target in targets) Write(target, push);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                lock (listeners)
                {
                    listeners.Remove(stream);
                }
                client.Close();
            }
        }

        /// <summary>
        /// TcpService's frame: "####", the length (4 bytes, big-endian), then the base64 of the
        /// AES-encrypted text. Plain text runs to its closing '#'. Null while a message is partial.
        /// </summary>
        private static string NextMessage(List<byte> pending, out bool framed)
        {
            framed = pending.Count > 0 && pending[0] == '#';
            if (framed)
            {
                if (pending.Count < 8) return null;
                int length = (pending[4] << 24) | (pending[5] << 16) | (pending[6] << 8) | pending[7];
                if (pending.Count < 8 + length) return null;
                string body = Encoding.ASCII.GetString(pending.GetRange(8, length).ToArray());
                pending.RemoveRange(0, 8 + length);
                return AesSecret.AesDecrypt(body, AesKey);
            }
            int end = pending.IndexOf((byte)'#');
            if (end < 0) return null;
            string text = Encoding.UTF8.GetString(pending.GetRange(0, end + 1).ToArray());
            pending.RemoveRange(0, end + 1);
            return text;
        }

        private static void Write(NetworkStream stream, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            try
            {
                lock (stream)
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
            }
            catch (Exception)
            {
            }
        }

        private void DiscoveryLoop()
        {
            while (!stopped)
            {
                try
                {
                    IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                    byte[] data = udp.Receive(ref from);
                    if (Encoding.UTF8.GetString(data).Trim() == AskCode)
                    {
                        byte[] reply = Encoding.UTF8.GetBytes(state.MasterLine());
                        udp.Send(reply, reply.Length, from);
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
