using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Commun;
using Data;
using HostDevice;
using Xunit;

namespace BelraLix.Tests
{
    /// <summary>
    /// CommandHelper's requests through TcpService and CommonHelper, answered by the host stand-in
    /// on loopback; replies are read the way the screens read them.
    /// </summary>
    public class ProtocolTests : HostDeviceTest
    {
        public ProtocolTests()
        {
            // Drops and recreates Parameters so that only the IMEI row is present whatever an
            // earlier test stored.
            TestDatabase.Execute(
                "drop table if exists [Parameters]",
                "create table [Parameters] ([ID] integer primary key autoincrement, [ParaName] varchar(50), [ParaValue] varchar(200), [Enabled] boolean, [Description] varchar(200))",
                "insert into [Parameters] (ParaName, ParaValue, Enabled) values ('IMEI', '" + Imei + "', 1)");
        }

        /// <summary>As Login.xaml.cs reads the CHECK reply: field 7 the result, 2 the user, 8 the group.</summary>
        private string[] Login(string user, string password)
        {
            // The password goes out as its MD5Encrypt hash, never as plain text.
            return Request(CommandHelper.accessCommand(1, Imei, "CHECK", user, Commons.MD5Encrypt(password), 0)).Split('*');
        }

        [Fact]
        public void LoginAnswersAdminPwdErrOrNoUser()
        {
            // With admin/admin, field 7 is ADMIN once the trailing '#' is removed, field 2 the
            // user ID 1 and field 8 the group 1.
            string[] admin = Login("admin", "admin");
            Assert.Equal("ADMIN", admin[7].ToUpper().Replace("#", ""));
            Assert.Equal(1, int.Parse(admin[2]));
            Assert.Equal(1, int.Parse(admin[8]));

            Assert.Equal("PWDERR", Login("admin", "wrong")[7].Replace("#", ""));
            Assert.Equal("NOUSER", Login("nobody", "admin")[7].Replace("#", ""));
        }

        [Fact]
        public void DeviceCommandIsAnsweredPushedAndReadBack()
        {
            CommonHelper common = CommonHelper.Create();
            // Points CommonHelper at the loopback host directly instead of the address held in
            // Parameters.
            common.NetMode = 1;
            common.IntranetIP = "127.0.0.1";
            common.IntranetPort = host.TcpPort;
            string pushed = null;
            ManualResetEvent pushArrived = new ManualResetEvent(false);
            CommonHelper.ReceiveStatueData onState = m => { pushed = m; pushArrived.Set(); };
            common.ReceiveStatueDataEvent += onState;
            try
            {
                common.StartRevice();
                // Polls up to 50 times 100 ms, about 5 s; if no connection comes, the waits below
                // fail rather than this loop.
                for (int i = 0; i < 50 && !CommonHelper.IsConnected(); i++) Thread.Sleep(100);

                ManualResetEvent replied = new ManualResetEvent(false);
                Commun.SocketAsyncEventArgs args = new Commun.SocketAsyncEventArgs();
                args.Completed += e => replied.Set();
                // Area 3, type 9, device 5, value 255, so the push begins "5:255".
                common.SendAsync(CommandHelper.deviceCommand(1, Imei, 3, 9, 5, 255), args);

                Assert.True(replied.WaitOne(5000));
                Assert.Equal("MessageDic1", CommandHelper2.ReceiptMessageConverter(args.Data.ToString()));
                Assert.True(pushArrived.WaitOne(5000));
                Assert.Equal("5:255", pushed.Split(';')[0]);
                // AreaDeviceList reads the area's states after the last '*'.
                string[] state = Request("*HA*1*" + Imei + "*STATE*2*3#").Split('*');
                // The STATE query for area 3 ends with "5:255;#": one "id:value;" entry per
                // device, then '#'.
                Assert.Equal("5:255;#", state[state.Length - 1]);
            }
            finally
            {
                // Unsubscribes before stopping the loop so this test's handler does not outlive
                // it.
                common.ReceiveStatueDataEvent -= onState;
                common.StopRevice();
                common.Disconnect();
            }
        }

        [Fact]
        public void GsmPhoneSetIsEchoedAndReadBack()
        {
            string set = CommandHelper.GenerateSetGsmString(2, "13800000000");
            Assert.Equal(set, Request(set));
            // The get reply wraps the number as "*EVLEBEX*...#", and stripping both leaves the
            // bare number.
            Assert.Equal("13800000000", Request(CommandHelper.GenerateGetGsmString(2)).Replace("*EVLEBEX*", "").Replace("#", ""));
        }

        [Fact]
        public void DiscoveryAnswerIsTakenByAddMaster()
        {
            using (UdpClient client = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                // Makes Receive throw after 5 s instead of blocking forever if no answer comes.
                client.Client.ReceiveTimeout = 5000;
                byte[] ask = Encoding.UTF8.GetBytes(DeviceHost.AskCode);
                client.Send(ask, ask.Length, new IPEndPoint(IPAddress.Loopback, host.UdpPort));
                IPEndPoint from = null;
                // Clears the list first so getMaster can find only this reply's entry.
                Commons.listMaster.Clear();
                Commons.addMaster(Encoding.UTF8.GetString(client.Receive(ref from)));
            }
            MasterEntity master = Commons.getMaster(Imei);
            Assert.Equal("127.0.0.1", master.IntranetIP);
            Assert.Equal(host.TcpPort, master.IntranetPort);
        }

        [Fact]
        public void ReceiptConverterReadsLoginResultsAndShowsFailures()
        {
            // A successful login converts to the text key MessageDic7, while a failure comes back
            // as the raw PWDERR result.
            Assert.Equal("MessageDic7", CommandHelper2.ReceiptMessageConverter(Request(CommandHelper.CheckPassword("admin", "admin"))));
            Assert.Equal("PWDERR", CommandHelper2.ReceiptMessageConverter(Request(CommandHelper.CheckPassword("admin", "x"))));
        }
    }
}
