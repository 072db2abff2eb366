using System;
using System.Linq;
using Commun;
using Data;
using HostDevice;
using Xunit;

namespace BelraLix.Tests
{
    /// <summary>
    /// The saves the area, device and device-type windows make, through DataManager as
    /// DeviceControl, DeviceDetail, ComcmdDetail and DeviceTypeDetail call it, on a database
    /// rebuilt by DataHelper.DatabaseInitialize before each test.
    /// </summary>
    public class ManagementTests
    {
        public ManagementTests()
        {
            DataHelper.DatabaseInitialize(AppDomain.CurrentDomain.BaseDirectory);
        }

        /// <summary>DeviceDetail's command list: the commands of the device's type that deviceID owns.</summary>
        private static CommandEntity[] Commands(DeviceEntity device, int deviceID)
        {
            return DataManager.GetCommandEntityList(string.Format(" And DeviceTypeID={0} And DeviceID={1} ", device.DeviceTypeID, deviceID), string.Empty).ToArray();
        }

        /// <summary>DeviceControl's edit: the device, then its commands stored anew.</summary>
        private static void SaveEdit(DeviceEntity device)
        {
            DataManager.UpdateDeviceEntity(device);
            DataManager.DeleteCommandEntityList(device.ID);
            DataManager.SaveDeviceCommands(device);
        }

        [Fact]
        public void DeviceWithImportedCommandsAndACombinedCommandIsSavedReadBackAndDeletedWithItsRows()
        {
            // AreaDetail: a new area under 客厅, edited back to the top level.
            AreaEntity area = new AreaEntity { AreaName = "卧室", ParentAreaID = 1, Index = 2, ImgIco = "default" };
            DataManager.InsertAreaEntity(area);
            area.ParentAreaID = 0;
            Assert.Equal(1, DataManager.UpdateAreaEntity(area));

            // DeviceDetail: a switch whose two commands are imported from its type, and a combined
            // command; DeviceControl's add stores them once the device has its ID.
            DeviceEntity device = new DeviceEntity { DeviceName = "lamp", AreaID = area.AreaID, DeviceTypeID = 11, Enabled = true, Index = 1 };
            DataManager.AddDeviceCommands(device, 0);
            ComcmdEntity comcmd = new ComcmdEntity { DispName = "blink" };
            device.ListComcmd.Add(comcmd);
            DataManager.InsertDeviceEntity(device);
            DataManager.DeleteCommandEntityList(device.ID);
            DataManager.SaveDeviceCommands(device);

            CommandEntity[] own = Commands(device, device.ID);
            Assert.Equal(new[] { "255", "0" }, own.Select(c => c.CommandTypeValue));
            Assert.Equal(2, Commands(device, 0).Length);
            Assert.Equal(device.ID, DataManager.GetComcmdEntityList(" And DevID=" + device.ID, "").Single().DevID);
            Assert.Contains(DataManager.GetAreaAndDeviceList("", "").Single(a => a.AreaID == area.AreaID).DeviceList, d => d.ID == device.ID);

            // ComcmdDetail offers the type's and the device's commands; a step names the device's
            // "OFF". An edit that drops "ON" keeps "OFF" under its ID, so the step still finds it.
            CommandEntity[] offered = DataManager.GetCommandEntityList(" And DeviceTypeID=11 And DeviceID in (0," + device.ID + ")", "").ToArray();
            Assert.Equal(4, offered.Length);
            CommandEntity off = offered.Single(c => c.DeviceID == device.ID && c.CommandTypeValue == "0");
            comcmd.ListComcmdDetail.Add(new ComcmdDetailEntity { CommandTypeID = off.ID, Delay = 2, Index = 1 });
            device.CommandList.Clear();
            Commands(device, device.ID).Skip(1).ToList().ForEach(device.CommandList.Add);
            SaveEdit(device);
            Assert.Equal(new[] { off.ID }, Commands(device, device.ID).Select(c => c.ID));
            ComcmdDetailEntity step = DataManager.GetComcmdDetailEntityList(" And ComCmdID=" + comcmd.ID, "").Single();
            Assert.Equal(new object[] { "关", device.ID }, new object[] { step.CommandTypeDisplayName, step.DevID });

            // DeviceControl's "add command": one more of the device's own.
            CommandEntity mute = new CommandEntity { DeviceTypeID = 11, DeviceID = device.ID, CommandName = "MUTE", CommandTypeValue = "1" };
            DataManager.InsertCommandEntity(mute);
            Assert.Equal(2, Commands(device, device.ID).Length);

            // Deleting the device takes its commands, combined command, camera and lock users
            // with it; its type's commands stay.
            DataManager.InsertVedioEntity(device.ID, DataManager.GetVedio(device.ID));
            TestDatabase.Execute("insert into LockUser (LockDevID, Name) values (" + device.ID + ", 'me')");
            DataManager.DeleteDeviceEntity(device.ID);
            Assert.Equal(0L, DbHelper.GetScalarObject("select (select count(*) from Command where DeviceID>0) + (select count(*) from Comcmd) + (select count(*) from ComcmdDetail)" +
                " + (select count(*) from IPVideoMonitor) + (select count(*) from LockUser)").ObjectValue);
            Assert.Equal(2, Commands(device, 0).Length);
        }

        [Fact]
        public void DeviceTypeDetailListsOnlyTheTypesOwnCommands()
        {
            // DeviceTypeControl adds the type; DeviceTypeDetail adds its commands under its ID.
            DeviceTypeEntity fan = new DeviceTypeEntity { DeviceTypeName = "fan", DeviceGRPID = 1, Index = 4 };
            DataManager.InsertDeviceTypeEntity(fan);
            foreach (string value in new[] { "255", "0" })
                DataManager.InsertCommandEntity(new CommandEntity { DeviceTypeID = fan.ID, CommandName = value, CommandTypeValue = value, Enabled = true });
            DataManager.InsertCommandEntity(new CommandEntity { DeviceTypeID = fan.ID, DeviceID = 9, CommandName = "learned" });

            Assert.Equal(new[] { "255", "0" }, DataManager.GetCommandEntityList(" And DeviceID=0 And DeviceTypeID=" + fan.ID, "").Select(c => c.CommandName));
        }

        [Fact]
        public void StudiedAddressIsReadFromTheHostsReplyAndStoredOnTheDevice()
        {
            DeviceEntity device = new DeviceEntity { DeviceName = "remote", AreaID = 1, DeviceTypeID = 6, Enabled = true };
            DataManager.InsertDeviceEntity(device);
            using (DeviceHost host = new DeviceHost(new HostOptions { TcpPort = 0, UdpPort = 0, HttpPort = 0 }))
            {
                host.Start();
                // DeviceDetail.Study_Click: the address is the sixth '*' field, upper-cased, '#' removed.
                Func<string> study = () =>
                {
                    string cmd = CommandHelper.deviceCMDStudy(1, "000000000001", device.AreaID, device.DeviceTypeID, device.ID);
                    StringResult result = TcpService.RequestData("127.0.0.1", host.TcpPort, cmd);
                    Assert.True(result.Result, result.ErrorMessage);
                    return result.StringValue.Split('*')[5].ToUpper().Replace("#", "");
                };
                device.Addr = study();
                Assert.Equal(device.Addr, study());
            }
            SaveEdit(device);
            Assert.Equal(device.Addr, DataManager.GetDeviceEntityList(" And ID=" + device.ID, "").Single().Addr);
            Assert.False(string.IsNullOrEmpty(device.Addr));
        }
    }
}
