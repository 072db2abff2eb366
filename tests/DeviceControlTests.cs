using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using Commun;
using Data;
using HostDevice;
using Xunit;

namespace BelraLix.Tests
{
    /// <summary>
    /// The control windows' requests for devices read by DataManager, sent through CommonHelper to
    /// the host stand-in (which knows the test database's devices), and the area state the host
    /// then reports, read as AreaDeviceList reads it.
    /// </summary>
    public class DeviceControlTests : IClassFixture<DeviceControlTests.Setup>
    {
        /// <summary>
        /// One host and one receive loop for the class, as the program keeps its loop running:
        /// a loop stopped and started again between tests can drop a reply.
        /// </summary>
        public class Setup : IDisposable
        {
            public readonly DeviceHost Host;

            public Setup()
            {
                DataHelper.DatabaseInitialize(AppDomain.CurrentDomain.BaseDirectory);
                DataManager.InsertCommandEntity(new CommandEntity { DeviceTypeID = 41, CommandName = "MUTE", CommandDisplayName = "静音", CommandTypeValue = "3", Enabled = true });
                foreach (int type in new[] { 11, 13, 15, 31, 41, 63 })
                {
                    // As AreaDeviceList adds a device: the type picked in DeviceDetail gives it the type's commands, saved as its own.
                    DeviceEntity device = new DeviceEntity { DeviceName = "d" + type, AreaID = 1, DeviceTypeID = type, Enabled = true };
                    DataManager.AddDeviceCommands(device, 0);
                    DataManager.InsertDeviceEntity(device);
                    DataManager.SaveDeviceCommands(device);
                }
                Host = new DeviceHost(new HostOptions
                {
                    TcpPort = 0, UdpPort = 0, HttpPort = 0, Music = "a.mp3,b.mva,notes.txt",
                    Database = ((SqliteHelper)DataHelper.GetDataHelper()).DatabaseFile
                });
                Host.Start();
                ParameterTableHelper.UpdateParaValue("IntranetPort", Host.TcpPort.ToString());
                ParameterTableHelper.UpdateParaValue("HostPort", Host.TcpPort.ToString());
                App.ParameterHelper = new ParameterHelper();
                App.ParameterHelper.GetParameterTableAllData();
                // Unset, so that CommonHelper connects to the host stored in Parameters, as the windows' sends do.
                CommonHelper common = CommonHelper.Create();
                common.IntranetIP = null;
                common.IntranetPort = 0;
                common.StartRevice();
                for (int i = 0; i < 50 && !CommonHelper.IsConnected(); i++) Thread.Sleep(100);
            }

            public void Dispose()
            {
                CommonHelper.Create().StopRevice();
                CommonHelper.Create().Disconnect();
                Host.Dispose();
            }
        }

        private readonly DeviceHost host;
        private readonly CommonHelper common = CommonHelper.Create();
        private readonly ParameterHelper paramer = App.ParameterHelper;

        public DeviceControlTests(Setup setup)
        {
            host = setup.Host;
        }

        private DeviceEntity Device(int type)
        {
            return DataManager.GetDeviceEntityList(" And AreaID=1 And DeviceTypeID=" + type, "").Single();
        }

        /// <summary>The reply, once it (and the host's state push, when one is due) has come.</summary>
        private string Send(string request, bool push)
        {
            ManualResetEvent replied = new ManualResetEvent(false), pushed = new ManualResetEvent(false);
            CommonHelper.ReceiveStatueData onState = m => pushed.Set();
            common.ReceiveStatueDataEvent += onState;
            try
            {
                Commun.SocketAsyncEventArgs args = new Commun.SocketAsyncEventArgs();
                args.Completed += e => replied.Set();
                common.SendAsync(request, args);
                Assert.True(replied.WaitOne(5000));
                Assert.Null(args.Error);
                Assert.True(!push || pushed.WaitOne(5000));
                return args.Data.ToString();
            }
            finally
            {
                common.ReceiveStatueDataEvent -= onState;
            }
        }

        private void SendDevice(string request)
        {
            Assert.Equal("MessageDic1", CommandHelper2.ReceiptMessageConverter(Send(request, true)));
        }

        /// <summary>As AreaDeviceList.LoadData reads the area's states: "id:value;" after the last '*'.</summary>
        private Dictionary<int, string> AreaState()
        {
            StringResult result = TcpService.RequestData(App.ParameterHelper.HostIP, App.ParameterHelper.HostPort, DeviceOrderCode.GetAreaDeviceState("1"));
            Assert.True(result.Result, result.ErrorMessage);
            string[] strstate = result.StringValue.Split('*');
            string[] states = strstate[strstate.Length - 1].Split(';');
            return states.Take(states.Length - 1).ToDictionary(s => int.Parse(s.Split(':')[0]), s => s.Split(':')[1]);
        }

        [Fact]
        public void EachControlFamilysCommandShowsInTheAreaState()
        {
            DeviceEntity light = Device(11), dimmer = Device(13), colour = Device(15), curtain = Device(31), tv = Device(41);
            // ControlSwitch's On, ControlDimmer's level, ControlColor's pure red at full opacity (B, R, G packed: 255 << 8).
            SendDevice(CommandHelper.deviceCommand(1, paramer.IMEI, light.AreaID, light.DeviceTypeID, light.ID, 0xFF));
            SendDevice(CommandHelper.deviceCommand(1, paramer.IMEI, dimmer.AreaID, dimmer.DeviceTypeID, dimmer.ID, 128));
            SendDevice(CommandHelper.deviceCommand(1, paramer.IMEI, colour.AreaID, colour.DeviceTypeID, colour.ID, 65280));
            // The infrared windows send one of the device's commands, ControlCurtain its OPEN.
            SendDevice(CommandHelper.GenerateDeviceCommandString(tv, tv.CommandList.Single(c => c.CommandName == "MUTE")));
            CommandEntity open = DataManager.GetCommandEntityList(" and DeviceTypeID=" + curtain.DeviceTypeID + " and DeviceID=" + curtain.ID, "").Single(c => c.CommandName == "OPEN");
            SendDevice(CommandHelper.GenerateDeviceCommandString(curtain, open));

            Dictionary<int, string> state = AreaState();
            Assert.Equal(new[] { "255", "128", "65280", "3", "255" }, new[] { light, dimmer, colour, tv, curtain }.Select(d => state[d.ID]));
        }

        [Fact]
        public void AreaStateListsEachDeviceOfTheArea()
        {
            // A device no command has set is there too, at 0, so AreaDeviceList gives it its closed icon.
            Dictionary<int, string> state = AreaState();
            Assert.Equal(DataManager.GetDeviceEntityList(" And AreaID=1", "").Select(d => d.ID).OrderBy(i => i), state.Keys.OrderBy(i => i));
            Assert.Equal("0", state[Device(63).ID]);
        }

        [Fact]
        public void CommandForADeviceTheHostDoesNotKnowFails()
        {
            string reply = Send(CommandHelper.deviceCommand(1, paramer.IMEI, 1, 11, 999, 0xFF), false);
            Assert.Equal("ERR", CommandHelper2.ReceiptMessageConverter(reply));
            // A known device, named in another area, is not known there.
            DeviceEntity light = Device(11);
            Assert.Equal("ERR", CommandHelper2.ReceiptMessageConverter(Send(CommandHelper.deviceCommand(1, paramer.IMEI, 2, 11, light.ID, 0xFF), false)));
            Assert.DoesNotContain(999, AreaState().Keys);
        }

        [Fact]
        public void MusicListIsReadFromTheHostAndItsFirstTrackPlays()
        {
            DeviceEntity music = Device(63);
            // As ControlMusic reads it: the text between '[' and ']', split on ',', names stripped and checked.
            string value = new WebClient().DownloadString("http://" + paramer.IntranetIP + ":" + host.HttpPort + "/cgi-bin/main.cgi?cmd=musicget&devid=" + music.ID);
            int startIndex = value.IndexOf("[") + 1;
            string[] names = value.Substring(startIndex, value.LastIndexOf("]") - startIndex).Split(',')
                .Select(f => f.Replace("\"name\":", "").Replace("\"", "").Replace("{", "").Replace("}", "").Replace("\n", ""))
                .Where(f => new Regex(@"^.+\.(mp4|mp3|mva)$").Match(f.ToLower()).Success).ToArray();
            Assert.Equal(new[] { "a.mp3", "b.mva" }, names);

            // ControlMusic reads field 6 (the command) and 7 (the result); the host pauses only a playing area.
            Assert.Equal("ERR#", Send(CommandHelper.SetMusicPAUSECommand(1, paramer.IMEI, music.AreaID), false).Split('*')[7]);
            string[] play = Send(CommandHelper.SetMusicPlayCommand(1, paramer.IMEI, music.AreaID, names[0]), false).Split('*');
            Assert.Equal(new[] { "PLAY", "OK" }, new[] { play[6], play[7].Replace("#", "") });
            Assert.Equal("OK#", Send(CommandHelper.SetMusicPAUSECommand(1, paramer.IMEI, music.AreaID), false).Split('*')[7]);
        }
    }
}
