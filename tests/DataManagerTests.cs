/*
 * Exercises DataManager's inserts, updates, deletes and joined reads, the rows that save
 * themselves, and DataHelper's creation, backup and restore, all on one database that the
 * constructor reinitializes before each test. The asserts rely on the starting rows: area 1 named
 * 客厅, device type 11 named 开关 with command values 255 and 0, and 37 enabled parameters with
 * HostPort 8001. Inserts write the new key back into the entity passed in, and later steps use
 * that key, so the steps within a test must run in order. One test closes the shared connection
 * and reopens it in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Data;
using Data.Entities;
using Xunit;

namespace BelraLix.Tests
{
    /// <summary>
    /// DataManager, the self-saving rows and DataHelper on the test database, rebuilt by
    /// DataHelper.DatabaseInitialize before each test.
    /// </summary>
    public class DataManagerTests
    {
        /// <summary>
        /// The base folder passed to DatabaseInitialize, DatabaseBackup and DatabaseRestore.
        /// </summary>
        private static readonly string AppFolder = AppDomain.CurrentDomain.BaseDirectory;

        public DataManagerTests()
        {
            // xUnit makes a new instance for every test, so each test starts from freshly
            // initialized rows.
            DataHelper.DatabaseInitialize(AppFolder);
        }

        private static long Count(string sql)
        {
            // DbHelper wraps the scalar in an ObjectResult. The count arrives as an object and is
            // compared as a long.
            return Convert.ToInt64(DbHelper.GetScalarObject(sql).ObjectValue);
        }

        [Fact]
        public void MissingDatabaseIsCreatedWithFolderAndStartingRows()
        {
            // A GUID folder with a "db" folder inside it, so neither folder exists yet and the
            // helper has to create both.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "db");
            // Points the new SqliteHelper at the temporary folder. The finally block clears the
            // setting again so that the other tests use the default location.
            AppDomain.CurrentDomain.SetData("DataDirectory", dir);
            try
            {
                // Constructing the helper is enough to create the folder, test.db and the starting
                // rows checked below.
                SqliteHelper helper = new SqliteHelper();
                Assert.True(File.Exists(Path.Combine(dir, "test.db")));
                // SqliteHelper.GetScalarObject returns the bare value, not an ObjectResult, and
                // SQLite's count comes back as a long, hence 37L.
                Assert.Equal(37L, helper.GetScalarObject("select count(*) from Parameters where Enabled=1"));
                Assert.Equal("000000000001", helper.GetScalarObject("select ParaValue from Parameters where ParaName='IMEI'"));
            }
            finally
            {
                AppDomain.CurrentDomain.SetData("DataDirectory", null);
                // Deletes the GUID folder, which is the parent of dir, so nothing is left in the
                // temp path.
                Directory.Delete(Path.GetDirectoryName(dir), true);
            }
        }

        [Fact]
        public void AreasCarryTheirDevicesWithAreaAndTypeNames()
        {
            AreaEntity bedroom = new AreaEntity { AreaName = "卧室", ParentAreaID = 1, Index = 2 };
            // Returns the new AreaID and also writes it into bedroom, as the next assert shows.
            int areaID = DataManager.InsertAreaEntity(bedroom);
            Assert.Equal(areaID, bedroom.AreaID);
            DeviceEntity lamp = new DeviceEntity { DeviceName = "lamp", AreaID = areaID, DeviceTypeID = 11, Enabled = true, Index = 1, IrdaID = null };
            DataManager.InsertDeviceEntity(lamp);
            // Put in area 1, so the filter on the new area at 218 leaves the lamp alone.
            DataManager.InsertDeviceEntity(new DeviceEntity { DeviceName = "tv", AreaID = 1, DeviceTypeID = 41, IrdaID = 3 });

            AreaEntity loaded = DataManager.GetAreaAndDeviceList("", "").Single(a => a.AreaID == areaID);
            DeviceEntity device = loaded.DeviceList.Single();
            // The area and type names come from joins on AreaID and DeviceTypeID (11 is 开关). The
            // null IrdaID stays null instead of turning into 0.
            Assert.Equal(new object[] { "lamp", "卧室", "开关", null }, new object[] { device.DeviceName, device.AreaName, device.DeviceTypeName, device.IrdaID });
            // Filter strings start with " And" because they are appended to an existing where
            // clause; the columns here are qualified with the table name Devices.
            Assert.Equal(3, DataManager.GetDeviceEntityList(" And Devices.AreaID=1 and Devices.DeviceTypeID=41", "").Single().IrdaID);

            lamp.DeviceName = "desk lamp";
            // UpdateDeviceEntity returns the number of changed rows.
            Assert.Equal(1, DataManager.UpdateDeviceEntity(lamp));
            Assert.Equal("desk lamp", DataManager.GetDeviceEntityList(" And AreaID=" + areaID, "[Index]").Single().DeviceName);

            // Deleting a device also drops its scene commands and task conditions.
            DataManager.InsertSceneCommandEntity(new SceneCommandEntity { SceneID = 1, DeviceID = lamp.ID });
            // The scene command and task condition are tied to the lamp through lamp.ID.
            DataManager.InsertOrUpdataTaskConditionEntity(new TaskConditionEntity { TaskID = 1, DevID = lamp.ID });
            DataManager.DeleteDeviceEntity(lamp.ID);
            // One query sums three counts, so a single 0 shows that the area holds no devices and
            // that the lamp's scene command and task condition are gone too.
            Assert.Equal(0L, Count("select (select count(*) from Devices where AreaID=" + areaID + ") + (select count(*) from SceneCommands) + (select count(*) from TaskCondition)"));
            Assert.Equal(1, DataManager.DeleteAreaEntity(areaID));
            // Only the starting area 1 is left.
            Assert.Equal(new[] { 1 }, DataManager.GetAreaEntityList("", "").Select(a => a.AreaID));
        }

        [Fact]
        public void CheckingAnAreaChecksItsChildrenUnlessAChildIsUpdatingIt()
        {
            AreaEntity parent = new AreaEntity();
            parent.Children.Add(new AreaEntity());
            parent.Children.Add(new AreaEntity());
            // Setting IsChecked on the parent is passed on to every child.
            parent.IsChecked = true;
            Assert.All(parent.Children, c => Assert.True(c.IsChecked));
            parent.NotToChangeChildsCheckStatus = true;
            // With NotToChangeChildsCheckStatus set, unchecking the parent leaves the children
            // checked.
            parent.IsChecked = false;
            Assert.All(parent.Children, c => Assert.True(c.IsChecked));
        }

        [Fact]
        public void DeviceTypeCommandsAndTheNextInfraredValue()
        {
            List<CommandEntity> switchCommands = DataManager.GetCommandEntityList("and DeviceTypeID=11", string.Empty);
            // The switch type's starting commands come back in this order: 255, then 0.
            Assert.Equal(new[] { "255", "0" }, switchCommands.Select(c => c.CommandValue));
            Assert.Equal("开关", switchCommands[0].DeviceTypeName);

            CommandEntity mute = new CommandEntity { DeviceTypeID = 41, CommandName = "MUTE", CommandDisplayName = "静音", CommandTypeValue = "3", Enabled = true, Index = 1 };
            DataManager.InsertCommandEntity(mute);
            mute.CommandTypeDisplayName = "Mute";
            DataManager.UpdateCommandEntity(mute);
            // After the update, the value set through CommandTypeDisplayName reads back as
            // CommandDisplayName.
            Assert.Equal("Mute", DataManager.GetCommandEntityList(" And DeviceTypeID=41", "").Single().CommandDisplayName);
            Assert.Equal(1, DataManager.DeleteCommandEntity(mute.CommandTypeID));
            Assert.Equal(0, DataManager.DeleteCommandEntityList(1));
            // After the delete, five commands are left in the table.
            Assert.Equal(5, DataManager.GetCommandEntityList("", "").Count);

            // The examples give the first free value counting from 1: with 1, 2 and 4 taken, 3 is
            // first; with none taken, 1 is.
            Assert.Equal("3", DataManager.GetCommandValueForIR(new List<string> { "1", "2", "4" }));
            Assert.Equal("1", DataManager.GetCommandValueForIR(new List<string>()));
        }

        [Fact]
        public void CombinedCommandsKeepTheirStepsUntilDeleted()
        {
            ComcmdEntity comcmd = new ComcmdEntity { DevID = 7, DispName = "all on" };
            int id = DataManager.InsertOrUpdateComcmdEntity(comcmd);
            // The new ID is returned and also written into comcmd.
            Assert.Equal(id, comcmd.ID);
            ComcmdDetailEntity step = new ComcmdDetailEntity { ComCmdID = id, CommandTypeID = 1, Delay = 2, Index = 1 };
            DataManager.InsertOrUpdateComcmdDetailEntity(step);
            step.Delay = 5;
            // A second call on an entity that already has an ID updates the row and returns the
            // same ID.
            Assert.Equal(step.ID, DataManager.InsertOrUpdateComcmdDetailEntity(step));

            ComcmdDetailEntity loaded = DataManager.GetComcmdDetailEntityList(" And ComCmdID=" + id, string.Empty).Single();
            // Delay reads 5 after the update, and 开 is joined in from CommandTypeID 1.
            Assert.Equal(new object[] { 5, "开" }, new object[] { loaded.Delay, loaded.CommandTypeDisplayName });
            Assert.Equal("all on", DataManager.GetComcmdEntityList(" And DevID=7", "").Single().DispName);

            DataManager.DeleteComcmdEntity(id);
            // Deleting the combined command also removes its step rows.
            Assert.Equal(0L, Count("select (select count(*) from Comcmd) + (select count(*) from ComcmdDetail)"));
        }

        [Fact]
        public void DeviceTypesAndTheirGroups()
        {
            List<DeviceTypeGrpEntity> groups = DataManager.GetDeviceTypeGrpEntityList(string.Empty, string.Empty);
            Assert.Contains(groups, g => g.ID == 5);
            // ID and GrpID are separate columns, checked one at a time.
            Assert.Contains(groups, g => g.GrpID == 10);
            // Group 6 holds these four types in this order.
            Assert.Equal(new[] { "红外遥控", "电视", "空调", "DVD" }, DataManager.GetDeviceTypeEntityList("And DeviceGRPID=6", string.Empty).Select(t => t.DeviceTypeName));

            DeviceTypeEntity fan = new DeviceTypeEntity { DeviceTypeName = "fan", DeviceGRPID = 1, Index = 9 };
            DataManager.InsertDeviceTypeEntity(fan);
            fan.DeviceTypeName = "ceiling fan";
            DataManager.UpdateDeviceTypeEntity(fan);
            // The renamed type is the last row of the enabled list.
            Assert.Equal("ceiling fan", DataManager.GetDeviceTypeEntityList(" And Enabled=1 ", "").Last().DeviceTypeName);
            Assert.Equal(1, DataManager.DeleteDeviceTypeEntity(fan));
        }

        [Fact]
        public void ScenesLoadTheirRowsAndAreRewrittenBySceneID()
        {
            SceneEntity scene = new SceneEntity { SceneName = "Scene1", AreaID = 1, Index = 1, Enabled = true };
            // InsertSceneEntity fills scene.SceneID, which the three inserts after it use.
            DataManager.InsertSceneEntity(scene);
            DataManager.InsertSceneCommandEntity(new SceneCommandEntity { SceneID = scene.SceneID, DeviceID = 3, CMDValue = 255, Index = 1 });
            DataManager.InsertSceneMusicEntity(new SceneMusicEntity { SceneID = scene.SceneID, MusicName = "a.mp3", Volume = 20 });
            DataManager.InsertSceneSecurityEntity(new SceneSecurityEntity { SceneID = scene.SceneID, SecurityAreaID = 1, SecurityCMD = 1 });

            SceneEntity loaded = DataManager.GetSceneList("And Scene.AreaID=1", "").Single();
            // CMDValue reads back as a long. The security row's area name is joined in from
            // SecurityAreaID 1.
            Assert.Equal(new object[] { "Scene1", "客厅", 255L, "a.mp3", "客厅" }, new object[] { loaded.SceneDisplayName, loaded.AreaName,
                loaded.SceneCommandList.Single().CMDValue, loaded.SceneMusicList.Single().MusicName, loaded.SceneSecurityList.Single().AreaName });
            // The SceneDisplayName column is filled from SceneName when the scene is inserted.
            Assert.Equal("Scene1", DbHelper.GetScalarObject("select SceneDisplayName from Scene").ObjectValue);

            // The edit path: rows deleted by scene id, then inserted again.
            loaded.SceneName = "Evening";
            DataManager.UpdateSceneEntity(loaded);
            DataManager.DeleteSceneCommandEntityBySceneID(loaded.SceneID);
            DataManager.DeleteSceneMusicEntityBySceneID(loaded.SceneID);
            DataManager.DeleteSceneSecurityEntityBySceneID(loaded.SceneID);
            foreach (SceneCommandEntity command in loaded.SceneCommandList)
                DataManager.InsertSceneCommandEntity(command);
            SceneEntity edited = DataManager.GetSceneList("", "").Single();
            // Only the commands were inserted again, so music and security are empty and the scene
            // keeps one command under its new name.
            Assert.Equal(new object[] { "Evening", 1, 0, 0 }, new object[] { edited.SceneName, edited.SceneCommandList.Count, edited.SceneMusicList.Count, edited.SceneSecurityList.Count });

            // SceneControl's delete batch runs against these tables.
            Assert.True(DbHelper.ExecuteNonQuery(new List<string> { " Delete From Scene where SceneID=1", " Delete From SceneCommands where SceneID=1",
                " Delete From SceneExe Where SceneID=1 ", " Delete From SceneMusic Where SceneID=1 ", " Delete From SceneSecurity Where SceneID=1 " }).Result);
        }

        [Fact]
        public void TasksLoadTheirTimesConditionsAndOnState()
        {
            TaskEntity task = new TaskEntity { Name = "night", AreaID = 1, Index = 1, Enabled = true };
            DataManager.InsertTaskEntity(task);
            TaskTimeEntity time = new TaskTimeEntity { TaskID = task.ID, Date = "1,2", Hour = 22, Min = 5 };
            DataManager.InsertOrUpdataTaskTimeEntity(time);
            TaskConditionEntity condition = new TaskConditionEntity { TaskID = task.ID, DevArea = 1, DevID = 9, CompareMode = 2, value = 20.5 };
            DataManager.InsertOrUpdataTaskConditionEntity(condition);
            condition.value = 30;
            // The second call updates the same row instead of adding one, because the
            // listTaskCondition.Single() below finds a single condition.
            DataManager.InsertOrUpdataTaskConditionEntity(condition);
            // The State of 1 is set with direct SQL; with it, OnVisibility reads Visible.
            Assert.True(DbHelper.ExecuteNonQuery(string.Format(" Update Task Set State={0} where Id={1}", 1, task.ID)).Result);

            TaskEntity loaded = DataManager.GetTaskList("And task.AreaID=1", "").Single();
            // Date "1,2" is shown as 周一,周二, and the condition holds the updated value 30.
            Assert.Equal(new object[] { "night", "客厅", "周一,周二", 30.0, "客厅", "Visible" }, new object[] { loaded.Name, loaded.AreaName,
                loaded.listTaskTime.Single().StrDate, loaded.listTaskCondition.Single().value, loaded.listTaskCondition.Single().AreaName, OnVisibility(loaded) });
            loaded.Name = "late";
            Assert.Equal(1, DataManager.UpdateTaskEntity(loaded));
        }

        /// <summary>
        /// Read by reflection: the tests do not reference WPF, whose Visibility the property has.
        /// </summary>
        private static string OnVisibility(TaskEntity task)
        {
            // GetValue returns the Visibility as an object, and ToString gives its name.
            return typeof(TaskEntity).GetProperty("OnVisibility").GetValue(task, null).ToString();
        }

        [Fact]
        public void UsersAndGroupsWithAreaRights()
        {
            UserGRPEntity group = new UserGRPEntity { Name = "family" };
            DataManager.InsertUserGRPEntity(group);
            // The first group gets GRPID 1.
            Assert.Equal(1, group.GRPID);
            DataManager.InsertGRPAuth(group.GRPID, new List<int> { 1 });
            Assert.Equal(new[] { 1 }, DataManager.GetGrpAuthAreaID(group.GRPID).Select(a => a.AreaID));
            DataManager.InsertGRPAuth(group.GRPID, new List<int>());
            // InsertGRPAuth replaces the group's area list, so an empty list clears it.
            Assert.Empty(DataManager.GetGrpAuthAreaID(group.GRPID));
            group.Name = "home";
            DataManager.UpdateUserGRPEntity(group);
            DataManager.InsertUserGRPEntity(new UserGRPEntity { Name = "guests" });
            Assert.Equal(new[] { "home", "guests" }, DataManager.GetUserGRPList("", "").Select(g => g.Name));
            DataManager.InsertGRPAuth(group.GRPID, new List<int> { 1 });
            DataManager.DeleteUserGRPEntity(group.ID);
            // Deleting the group also removes its GRPAuth rows.
            Assert.Equal(0L, Count("select count(*) from GRPAuth"));

            UserEntity user = new UserEntity { UserName = "O'Brien", Password = "pw", UserType = 1, GRPID = 2 };
            DataManager.InsertUserEntity(user);
            // UserListControl's duplicate-name check finds the stored user.
            Assert.Equal(1L, Count(string.Format(" select count(*) from [User] where userName='{0}'", user.UserName.Replace("'", "''"))));
            user.Password = "new";
            DataManager.UpdateUserEntity(user);
            Assert.Equal("new", DataManager.GetUserList(string.Empty, string.Empty).Single().Password);
            Assert.Equal(1, DataManager.DeleteUserEntity(user.ID));
        }

        [Fact]
        public void HostsGsmScenesAndDetectors()
        {
            // HostControl's own SQL for the master host, then DataManager's rows.
            Assert.True(DbHelper.ExecuteNonQuery(" Insert Into Host ( [devID],[communicateType],[proVersion],[IP],[Name] ) Values ( 0,0,'V1','127.0.0.1','主机' ) ").Result);
            Assert.Equal(1L, Count(" Select count(*) From Host Where devid=0 "));
            HostEntity slave = new HostEntity { devID = "12", Name = "slave", ProVersion = "V2", IP = "127.0.0.2", communicateType = 1 };
            DataManager.InsertHostEntity(slave);
            // devID is read back as a string, in insertion order.
            Assert.Equal(new[] { "0", "12" }, DataManager.GetHostList(string.Empty, string.Empty).Select(h => h.devID));
            Assert.Equal("V2", DataManager.GetHostList(" and devID='12'", "").Single().ProVersion);
            Assert.Equal(1, DataManager.DeleteHostEntity(slave.devID));

            GsmSceneEntity gsm = new GsmSceneEntity { Name = "call 1", SceneName = "Scene1", Index = 1, Enabled = true };
            DataManager.InsertGsmSceneEntity(gsm);
            gsm.SceneName = "Evening";
            DataManager.UpdateGsmSceneEntity(gsm);
            Assert.Equal("Evening", DataManager.GetGsmSceneList("", "").Single().SceneName);
            Assert.Equal(1, DataManager.DeleteGsmSceneEntity(gsm.ID));

            DetectorEntity detector = new DetectorEntity { Name = "door", Index = 1, Enabled = true, ImgIco = "default" };
            DataManager.InsertDetectorEntity(detector);
            detector.Name = "window";
            DataManager.UpdateDetectorEntity(detector);
            Assert.Equal("window", DataManager.GetDetectorList(string.Empty, string.Empty).Single().Name);
            Assert.Equal(1, DataManager.DeleteDetectorEntity(detector.ID));
        }

        [Fact]
        public void SecurityDevicesSaveThemselvesAndAClosedDatabaseRefuses()
        {
            SecurityDevicesClass row = new SecurityDevicesClass { NAME = "door", AreaType = 2, SecurityType = 1, IsLinkage = true, CmdType = 2, CommandID = 4 };
            // The first SaveRow inserts the row; the second one, after the rename, updates that
            // same row, since QueryData then finds a single row.
            Assert.True(row.SaveRow());
            row.NAME = "back door";
            Assert.True(row.SaveRow());
            SecurityDevicesClass loaded = new SecurityDevicesClass().QueryData().Single();
            Assert.Equal(new object[] { row.INDEX, "back door", 2, true }, new object[] { loaded.INDEX, loaded.NAME, loaded.AreaType, loaded.IsLinkage });

            SqliteHelper helper = (SqliteHelper)DataHelper.GetDataHelper();
            // With the connection closed, the next four calls fail without throwing.
            helper.CloseConnection();
            try
            {
                // DeleteRow reports the failure through its return value and ErrorMessage.
                Assert.False(loaded.DeleteRow());
                Assert.False(string.IsNullOrEmpty(loaded.ErrorMessage));
                Assert.Empty(DataManager.GetSceneList("", ""));
                // InsertAreaEntity returns 0 when nothing could be inserted.
                Assert.Equal(0, DataManager.InsertAreaEntity(new AreaEntity()));
            }
            finally
            {
                // Lets the helper connect again, in finally so that the rest of this test and
                // later tests can reach the database.
                helper.CanConnection = true;
            }
            Assert.True(loaded.DeleteRow());
            Assert.Empty(row.QueryData());
        }

        [Fact]
        public void VideoSettingsForMonitorsAndCameraDevices()
        {
            IPVideoMonitorSettingClass monitor = new IPVideoMonitorSettingClass { IP = "127.0.0.1", PORT = 81 };
            Assert.True(monitor.SaveRow());
            Assert.True(new IPVideoMonitorSettingClass().DeleteRow());

            // A device without a camera row gets a new one, INDEX 0: DeviceDetailCameraSettings's
            // "no stored record" case.
            IPVideoMonitorSettingClass video = DataManager.GetVedio(5);
            Assert.Equal(0, video.INDEX);
            video.IP = "127.0.0.3";
            // Returns the new row's INDEX for device 5.
            int index = DataManager.InsertVedioEntity(5, video);
            video.PORT = 554;
            // Calling again for the same device updates that row and keeps its INDEX.
            Assert.Equal(index, DataManager.InsertVedioEntity(5, video));
            Assert.Equal(new object[] { index, "127.0.0.3", 554 }, new object[] { DataManager.GetVedio(5).INDEX, DataManager.GetVedio(5).IP, DataManager.GetVedio(5).PORT });
            Assert.Equal(2, monitor.QueryData().Count);
            Assert.True(monitor.DeleteRow());
        }

        [Fact]
        public void RestoringABackupGivesBackItsRows()
        {
            // Returns the path of the backup file written from the current database.
            string backup = DataHelper.DatabaseBackup(AppFolder);
            Assert.True(File.Exists(backup));
            DataManager.InsertAreaEntity(new AreaEntity { AreaName = "garage" });
            TestDatabase.Execute("update Parameters set ParaValue='9000' where ParaName='HostPort'");

            // The restore undoes both changes made after the backup: the garage area and HostPort
            // 9000.
            DataHelper.DatabaseRestore(backup, AppFolder);
            Assert.Equal(new[] { "客厅" }, DataManager.GetAreaEntityList("", "").Select(a => a.AreaName));
            Assert.Equal("8001", ParameterTableHelper.GetParaValue("HostPort"));
            Assert.Equal(37, ParameterTableHelper.GetParameterValueAll().Count(p => p.Enabled));
            File.Delete(backup);
        }
    }
}
