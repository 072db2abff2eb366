using System.Net;
using System.Net.Sockets;
using System.Text;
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
    }
}
