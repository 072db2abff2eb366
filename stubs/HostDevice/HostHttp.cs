// Stand-in for the home controller (the host device), not the controller: its HTTP side (the
// music list) and the update server's check and download, on 127.0.0.1 only.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;

namespace HostDevice
{
    /// <summary>
    /// /cgi-bin/main.cgi?cmd=musicget&amp;devid=N: the music list as [{"name":"a.mp3"},...];
    /// /update...N (UpdateUrl + the last part of the program's version): {"data":{"downLoadUrl":..}}
    /// when the stand-in's version is newer and its package exists, else 404;
    /// /download/NAME: the package, from the Range offset when one is asked.
    /// </summary>
    public class HostHttp
    {
        private readonly HostOptions options;
        private readonly HostState state;
        private TcpListener listener;
        private int port;
        private Thread loop;

        public HostHttp(HostOptions options, HostState state)
        {
            this.options = options;
            this.state = state;
        }

        /// <summary>
        /// Port 0 takes a free port; returns the port. A plain socket server rather than
        /// HttpListener: Mono's listener refuses the program's body-less POST (411).
        /// </summary>
        public int Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            this.port = ((IPEndPoint)listener.LocalEndpoint).Port;
            loop = new Thread(Loop) { IsBackground = true };
            loop.Start();
            return this.port;
        }

        public void Stop()
        {
            listener.Stop();
            loop.Join();
        }

        private void Loop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    using (client)
                    {
                        Answer(client.GetStream());
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Reads the request line and headers (a body, if any, is not needed) and answers once.
        /// </summary>
        private void Answer(NetworkStream stream)
        {
            StreamReader reader = new StreamReader(stream, Encoding.ASCII);
            string[] requestLine = (reader.ReadLine() ?? "").Split(' ');
            string range = "";
            for (string line = reader.ReadLine(); !string.IsNullOrEmpty(line); line = reader.ReadLine())
            {
                if (line.StartsWith("Range:", StringComparison.OrdinalIgnoreCase))
                    range = line.Substring(6).Trim();
            }
            string rawUrl = requestLine.Length > 1 ? requestLine[1] : "/";
            string path = rawUrl.Split('?')[0];
            bool package = File.Exists(options.Package);
            if (path == "/cgi-bin/main.cgi" && rawUrl.Contains("cmd=musicget"))
            {
                Text(stream, JsonConvert.SerializeObject(state.Songs().Select(s => new { name = s })));
            }
            else if (path.StartsWith("/update") && package && Newer(rawUrl))
            {
                string url = "http://127.0.0.1:" + port + "/download/" + Path.GetFileName(options.Package);
                Text(stream, JsonConvert.SerializeObject(new { data = new { downLoadUrl = url } }));
            }
            else if (path == "/download/" + Path.GetFileName(options.Package) && package)
            {
                Download(stream, range);
            }
            else
            {
                Write(stream, "404 Not Found", "", new byte[0], 0);
            }
        }

        /// <summary>
        /// The program sends only the last part of its version ("1.2.7" asks with 7).
        /// </summary>
        private bool Newer(string url)
        {
            Match asked = Regex.Match(url, @"(\d+)$");
            string[] parts = options.Version.Split('.');
            int mine;
            return asked.Success && int.TryParse(parts[parts.Length - 1], out mine) && mine > int.Parse(asked.Value);
        }

        private static void Text(Stream stream, string json)
        {
            Write(stream, "200 OK", "Content-Type: application/json; charset=utf-8\r\n", Encoding.UTF8.GetBytes(json), 0);
        }

        /// <summary>
        /// AutoProgram resumes with Range "bytes=N-" and takes 416 as a download already done.
        /// </summary>
        private void Download(Stream stream, string rangeHeader)
        {
            byte[] file = File.ReadAllBytes(options.Package);
            Match range = Regex.Match(rangeHeader, @"bytes=(\d+)-");
            if (!range.Success)
            {
                Write(stream, "200 OK", "Content-Type: application/zip\r\n", file, 0);
                return;
            }
            int from = int.Parse(range.Groups[1].Value);
            if (from >= file.Length)
            {
                Write(stream, "416 Range Not Satisfiable", "Content-Range: bytes */" + file.Length + "\r\n", new byte[0], 0);
                return;
            }
            string contentRange = string.Format("Content-Range: bytes {0}-{1}/{2}\r\n", from, file.Length - 1, file.Length);
            Write(stream, "206 Partial Content", "Content-Type: application/zip\r\n" + contentRange, file, from);
        }

        private static void Write(Stream stream, string status, string headers, byte[] body, int from)
        {
            byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\n" + headers + "Content-Length: " + (body.Length - from) + "\r\nConnection: close\r\n\r\n");
            stream.Write(head, 0, head.Length);
            stream.Write(body, from, body.Length - from);
        }
    }
}
