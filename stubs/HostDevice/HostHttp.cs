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
        private HttpListener listener;
        private int port;
        private Thread loop;

        public HostHttp(HostOptions options, HostState state)
        {
            this.options = options;
            this.state = state;
        }

        /// <summary>
        /// Port 0 takes a free port; returns the port.
        /// </summary>
        public int Start(int port)
        {
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            this.port = port;
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            loop = new Thread(Loop) { IsBackground = true };
            loop.Start();
            return port;
        }

        /// <summary>
        /// Waits for the loop: under Mono a listener left behind crashes the tests' domain unload.
        /// </summary>
        public void Stop()
        {
            listener.Stop();
            listener.Close();
            loop.Join();
        }

        private void Loop()
        {
            while (listener.IsListening)
            {
                try
                {
                    HttpListenerContext context = listener.GetContext();
                    try
                    {
                        Answer(context.Request, context.Response);
                    }
                    finally
                    {
                        context.Response.Close();
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        private void Answer(HttpListenerRequest request, HttpListenerResponse response)
        {
            string path = request.Url.AbsolutePath;
            bool package = File.Exists(options.Package);
            if (path == "/cgi-bin/main.cgi" && request.QueryString["cmd"] == "musicget")
            {
                Text(response, JsonConvert.SerializeObject(state.Songs().Select(s => new { name = s })));
            }
            else if (path.StartsWith("/update") && package && Newer(request.RawUrl))
            {
                string url = "http://127.0.0.1:" + port + "/download/" + Path.GetFileName(options.Package);
                Text(response, JsonConvert.SerializeObject(new { data = new { downLoadUrl = url } }));
            }
            else if (path == "/download/" + Path.GetFileName(options.Package) && package)
            {
                Download(request, response);
            }
            else
            {
                response.StatusCode = 404;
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

        private static void Text(HttpListenerResponse response, string json)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(json);
            response.ContentType = "application/json; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// AutoProgram resumes with Range "bytes=N-" and takes 416 as a download already done.
        /// </summary>
        private void Download(HttpListenerRequest request, HttpListenerResponse response)
        {
            byte[] file = File.ReadAllBytes(options.Package);
            int from = 0;
            Match range = Regex.Match(request.Headers["Range"] ?? "", @"bytes=(\d+)-");
            if (range.Success)
            {
                from = int.Parse(range.Groups[1].Value);
                if (from >= file.Length)
                {
                    response.StatusCode = 416;
                    response.AddHeader("Content-Range", "bytes */" + file.Length);
                    return;
                }
                response.StatusCode = 206;
                response.AddHeader("Content-Range", string.Format("bytes {0}-{1}/{2}", from, file.Length - 1, file.Length));
            }
            response.ContentType = "application/zip";
            response.ContentLength64 = file.Length - from;
            response.OutputStream.Write(file, from, file.Length - from);
        }
    }
}
