using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Commun;
using Data;
using Xunit;

namespace BelraLix.Tests
{
    /// <summary>
    /// The user, user-id and host-time jobs of UserListControl, UserIDControl and Setting: requests
    /// as the screens build them, answered by the host stand-in and read back as the screens read
    /// the replies; and FtpHelper, Setting's database mover, against pyftpdlib.
    /// </summary>
    public class UserHostSettingTests : HostDeviceTest
    {
        public UserHostSettingTests()
        {
            // The request builders without an IMEI read it from the Parameters rows.
            DataHelper.DatabaseInitialize(AppDomain.CurrentDomain.BaseDirectory);
        }

        /// <summary>Setting's btnRefrshUser_Click: a "name:password:role" line a user.</summary>
        private string[] SettingUserList()
        {
            return Request(CommandHelper.GetUserList()).Replace("*EVLEBEX*", "").Replace("#", "").Split('\n')
                .Select(line => line.Split(':')).Where(v => v.Length == 3)
                .Select(v => v[0] + (string.Equals(v[2].Replace(";", ""), "Admin", StringComparison.OrdinalIgnoreCase) ? " (admin)" : "")).ToArray();
        }

        [Fact]
        public void SettingAddsChangesAndDeletesAHostUser()
        {
            Assert.Equal("MessageDic1", CommandHelper2.ReceiptMessageConverter(Request(CommandHelper.AddUser("bob", "pw", false))));
            Assert.Equal(new[] { "admin (admin)", "bob" }, SettingUserList());
            Request(CommandHelper.UpdateUser("bob", "pw2", true));
            Assert.Equal(new[] { "admin (admin)", "bob (admin)" }, SettingUserList());
            Assert.Equal("MessageDic7", CommandHelper2.ReceiptMessageConverter(Request(CommandHelper.CheckPassword("bob", "pw2"))));
            Request(CommandHelper.DeleteUser("bob"));
            Assert.Equal(new[] { "admin (admin)" }, SettingUserList());
        }

        /// <summary>UserListControl.loadUserList: only a seven-field reply, field 6 "name,type,group;...".</summary>
        private string AccessUserList()
        {
            string[] reply = Request(CommandHelper.accessCommand(1, Imei, "LIST", "admin", Commons.MD5Encrypt("admin"))).Split('*');
            Assert.Equal(7, reply.Length);
            return string.Join(";", reply[6].Split(';').Where(p => p.Split(',').Length == 3));
        }

        [Fact]
        public void UserListAddsEditsGroupsAndDeletesAHostUser()
        {
            Request(CommandHelper.accessCommand(1, Imei, "ADD", "bob", Commons.MD5Encrypt("pw"), 0));
            // The edit sends UPDATE with the type, then GROUP with the group.
            Request(CommandHelper.accessCommand(1, Imei, "UPDATE", "bob", Commons.MD5Encrypt("pw2"), 1));
            Request(CommandHelper.accessCommand(1, Imei, "GROUP", "bob", Commons.MD5Encrypt(""), 2));
            Assert.Equal("admin,1,1;bob,1,2", AccessUserList());
            Request(CommandHelper.accessCommand(1, Imei, "DELETE", "bob", Commons.MD5Encrypt(""), 1));
            Assert.Equal("admin,1,1", AccessUserList());
        }

        [Fact]
        public void UserIdIsSetThenReadBackByUserIdControlAndSetting()
        {
            // UserIDControl reads field 6 without '#'; "OK" is the success it stores on.
            Assert.Equal("OK", Request(CommandHelper.SetUserIDCommand(1, Imei, "7")).Split('*')[6].Replace("#", ""));
            Assert.Equal("7", Request(CommandHelper.GetUserIDCommand(1, Imei)).Split('*')[6].Replace("#", ""));
            // Setting shows the set reply through MessageDic and parses the bare number it reads.
            Assert.Equal("MessageDic1", MessageDic.GetMessage(Request(CommandHelper.GenerateSetUserIDString(9))));
            Assert.Equal(9, int.Parse(Request(CommandHelper.GenerateGetUserIDString()).Replace("*EVLEBEX*", "").Replace("#", "")));
        }

        [Fact]
        public void HostTimeIsSetThenReadBackAsSettingShowsIt()
        {
            // BtnSetHostTime_Click: the date box's day plus the time box's clock.
            DateTime time = DateTime.Parse("2030-01-02").Date.Add(TimeSpan.Parse("03:04:05"));
            Assert.Equal("MessageDic1", CommandHelper2.ReceiptMessageConverter(Request(CommandHelper.GenerateSetTIMEString((int)EquipmentType.Host, Imei, time))));
            // BtnGetHostTime_Click: date and time split on ':', their '/' made '-' and ':' for the boxes.
            string[] datetimecol = Request(CommandHelper.GenerateGetTIMEString((int)EquipmentType.Host, Imei))
                .Replace("\n", "").Replace("*EVLEBEX*", "").Replace("#", "").Split(':');
            DateTime read = DateTime.Parse(datetimecol[0].Replace("/", "-")).Date.Add(TimeSpan.Parse(datetimecol[1].Replace("/", ":")));
            Assert.InRange((read - time).TotalSeconds, 0, 5);
        }

        [Fact]
        public void FtpHelperMovesTheDatabaseBothWaysAndReportsAWrongPassword()
        {
            string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string ip = "127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Process ftp = Process.Start(new ProcessStartInfo("/usr/bin/python3",
                string.Format("-m pyftpdlib -i 127.0.0.1 -p {0} -u admin -P admin -w -d {1}", ip.Split(':')[1], root))
            { UseShellExecute = false, RedirectStandardError = true });
            ftp.BeginErrorReadLine();
            try
            {
                WaitForListener(ip);
                string database = ((SqliteHelper)DataHelper.GetDataHelper()).DatabaseFile;
                new FtpHelper(ip, "admin", "admin").Upload(database);
                using (Stream stream = new FtpHelper(ip, "admin", "admin").Download(Path.GetFileName(database)))
                using (MemoryStream back = new MemoryStream())
                {
                    stream.CopyTo(back);
                    Assert.Equal(File.ReadAllBytes(database), back.ToArray());
                }
                WebException refused = Assert.Throws<WebException>(() => new FtpHelper(ip, "admin", "wrong").Upload(database));
                Assert.Equal(FtpStatusCode.NotLoggedIn, ((FtpWebResponse)refused.Response).StatusCode);
            }
            finally
            {
                ftp.Kill();
                ftp.WaitForExit();
                Directory.Delete(root, true);
            }
        }

        private static void WaitForListener(string ip)
        {
            for (int i = 0; ; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", int.Parse(ip.Split(':')[1]))) return;
                }
                catch (SocketException)
                {
                    if (i == 100) throw;
                    Thread.Sleep(100);
                }
            }
        }
    }
}
