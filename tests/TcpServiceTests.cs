using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Commun;
using Data;
using Xunit;

namespace BelraLix.Tests
{
    public class TcpServiceTests
    {
        [Fact]
        public void RequestDataSendsTheAesFrameAndReturnsTheReply()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Task<string> server = Task.Run(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    NetworkStream stream = client.GetStream();
                    byte[] head = new byte[8];
                    int read = 0;
                    while (read < 8) read += stream.Read(head, read, 8 - read);
                    Assert.Equal("####", Encoding.ASCII.GetString(head, 0, 4));
                    int length = (head[4] << 24) | (head[5] << 16) | (head[6] << 8) | head[7];
                    byte[] body = new byte[length];
                    read = 0;
                    while (read < length) read += stream.Read(body, read, length - read);
                    string message = AesSecret.AesDecrypt(Encoding.ASCII.GetString(body), "0123456789012345");
                    byte[] reply = Encoding.UTF8.GetBytes("reply:" + message);
                    stream.Write(reply, 0, reply.Length);
                    return message;
                }
            });

            StringResult result = TcpService.RequestData("127.0.0.1", port, "*HA*1*IMEI*STATE*2*1#");
            listener.Stop();

            Assert.True(result.Result);
            Assert.Equal("*HA*1*IMEI*STATE*2*1#", server.Result);
            Assert.Equal("reply:*HA*1*IMEI*STATE*2*1#", result.StringValue);
        }

        [Fact]
        public void RequestDataReportsAnErrorWhenNothingListens()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            StringResult result = TcpService.RequestData("127.0.0.1", port, "*HA*1*IMEI*STATE*2*1#");

            Assert.False(result.Result);
            Assert.False(string.IsNullOrEmpty(result.ErrorMessage));
        }

        /// <summary>A reply longer than one read, that WriteInTwoParts splits inside a character.</summary>
        private static readonly string LongReply = "*HA*1*IMEI*STATE*2*1*" + new string('x', 1100) + "开关#";

        private static void WriteInTwoParts(NetworkStream stream, string reply)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(reply);
            int split = Encoding.UTF8.GetByteCount(reply.Substring(0, reply.Length - 3)) + 1;
            stream.Write(bytes, 0, split);
            Thread.Sleep(200);
            stream.Write(bytes, split, bytes.Length - split);
        }

        private static string ReadRequest(NetworkStream stream)
        {
            byte[] buffer = new byte[1024];
            return Encoding.UTF8.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length));
        }

        [Fact]
        public void RequestDataReadsAReplyThatComesInParts()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Task server = Task.Run(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    ReadRequest(client.GetStream());
                    WriteInTwoParts(client.GetStream(), LongReply);
                    Thread.Sleep(500);
                }
            });

            StringResult result = TcpService.RequestData("127.0.0.1", port, "*HA*1*IMEI*STATE*2*1#");
            server.Wait(5000);
            listener.Stop();

            Assert.Equal(LongReply, result.StringValue);
        }

        /// <summary>
        /// CommonHelper's receive loop: it connects again after the host closes, takes a reply that
        /// comes in parts whole, and fails the awaited send when the connection is reset.
        /// </summary>
        [Fact]
        public void ReceiveLoopReconnectsTakesAReplyWholeAndFailsTheSendOnAReset()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            CommonHelper common = CommonHelper.Create();
            common.NetMode = 1;
            common.IntranetIP = "127.0.0.1";
            common.IntranetPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            try
            {
                common.StartRevice();
                listener.AcceptTcpClient().Close();
                Task<TcpClient> again = listener.AcceptTcpClientAsync();
                Assert.True(again.Wait(5000));
                using (TcpClient client = again.Result)
                {
                    NetworkStream stream = client.GetStream();
                    ManualResetEvent replied = new ManualResetEvent(false);
                    Commun.SocketAsyncEventArgs args = new Commun.SocketAsyncEventArgs();
                    args.Completed += e => replied.Set();
                    common.SendAsync("*HA*1*IMEI*STATE*2*1#", args);
                    ReadRequest(stream);
                    WriteInTwoParts(stream, LongReply);
                    Assert.True(replied.WaitOne(5000));
                    Assert.Equal(LongReply, args.Data);

                    replied.Reset();
                    args = new Commun.SocketAsyncEventArgs();
                    args.Completed += e => replied.Set();
                    common.SendAsync("*HA*1*IMEI*STATE*2*1#", args);
                    ReadRequest(stream);
                    client.Client.Close(0);
                    Assert.True(replied.WaitOne(5000));
                    Assert.NotNull(args.Error);
                    Assert.Null(args.Data);
                }
            }
            finally
            {
                common.StopRevice();
                common.Disconnect();
                listener.Stop();
            }
        }
    }
}
