using System;
using System.Collections.Generic;
using System.Linq;
using Commun;
using Data;
using HostDevice;
using Xunit;

namespace BelraLix.Tests
{
    /// <summary>
    /// Beneath SceneControl, TaskControl/TaskDetail, SecurityControl and GsmControl: their
    /// DataManager calls as the screens make them, and their host requests answered by the host
    /// stand-in, replies read as the screens read them.
    /// </summary>
    public class SceneTaskSecurityTests : IDisposable
    {
        private const string Imei = "000000000001";
        private readonly DeviceHost host = new DeviceHost(new HostOptions { TcpPort = 0, UdpPort = 0, HttpPort = 0 });

        public SceneTaskSecurityTests()
        {
            DataHelper.DatabaseInitialize(AppDomain.CurrentDomain.BaseDirectory);
            host.Start();
        }

        public void Dispose()
        {
            host.Dispose();
        }

        private string Request(string message)
        {
            StringResult result = TcpService.RequestData("127.0.0.1", host.TcpPort, message);
            Assert.True(result.Result, result.ErrorMessage);
            return result.StringValue;
        }

        /// <summary>The states the host reports for an area, as AreaDeviceList reads them.</summary>
        private string AreaStates(int areaId)
        {
            return Request("*HA*1*" + Imei + "*STATE*2*" + areaId + "#").Split('*').Last();
        }

        [Fact]
        public void SceneIsSavedWholeRunOnTheHostAndDeletedWithItsRows()
        {
            // SceneControl's add path with what SceneDetail puts on the scene's lists.
            SceneEntity scene = new SceneEntity { SceneName = "Evening", AreaID = 1, Index = 1, Enabled = true };
            scene.SceneCommandList.Add(new SceneCommandEntity { AreaID = 1, DeviceID = 5, CMDValue = 255, SceneCommandDelay = 2, Index = 1 });
            scene.SceneCommandList.Add(new SceneCommandEntity { AreaID = 1, DeviceID = 6, CMDValue = 40, Index = 2 });
            scene.SceneSecurityList.Add(new SceneSecurityEntity { SecurityAreaID = 1, SecurityCMD = 2, SecurityDelay = 3 });
            scene.SceneMusicList.Add(new SceneMusicEntity { Area = 1, Mode = 2, Volume = 30, MusicCMD = 1, MusicName = "a.mp3" });
            scene.SceneID = DataManager.InsertSceneEntity(scene);
            foreach (SceneCommandEntity item in scene.SceneCommandList)
            {
                item.SceneID = scene.SceneID;
                item.SceneCommandID = DataManager.InsertSceneCommandEntity(item);
            }
            foreach (SceneSecurityEntity item in scene.SceneSecurityList)
            {
                item.SceneID = scene.SceneID;
                item.ID = DataManager.InsertSceneSecurityEntity(item);
            }
            foreach (SceneMusicEntity item in scene.SceneMusicList)
            {
                item.SceneID = scene.SceneID;
                item.ID = DataManager.InsertSceneMusicEntity(item);
            }

            SceneEntity loaded = DataManager.GetSceneList("", "").Single();
            Assert.Equal(new[] { "5:255:2:1", "6:40:0:2" }, loaded.SceneCommandList.Select(c => string.Join(":", c.DeviceID, c.CMDValue, c.SceneCommandDelay, c.Index)));
            SceneSecurityEntity security = loaded.SceneSecurityList.Single();
            SceneMusicEntity music = loaded.SceneMusicList.Single();
            Assert.Equal(new object[] { "Evening", 1, 2, 3, 1, 2, 30, 1, "a.mp3" }, new object[] { loaded.SceneName, security.SecurityAreaID, security.SecurityCMD,
                security.SecurityDelay, music.Area, music.Mode, music.Volume, music.MusicCMD, music.MusicName });

            // SceneDetail's link button takes only this reply as success; SceneControl runs, then
            // force-runs the scene.
            Assert.Equal("*EVLEBEX*OK#", Request(CommandHelper.GenerateSceneRelateString(loaded)));
            Assert.EndsWith("*OK#", Request(CommandHelper.sceneCommand(1, Imei, loaded.SceneID, 1)));
            Assert.Equal("5:255;6:40;#", AreaStates(1));
            Assert.EndsWith("*OK#", Request(CommandHelper.sceneCommand(1, Imei, loaded.SceneID, 2)));

            // SceneControl's delete batch.
            int id = loaded.SceneID;
            Assert.True(DbHelper.ExecuteNonQuery(new List<string> { string.Format(" Delete From Scene where SceneID={0}", id), string.Format(" Delete From SceneCommands where SceneID={0}", id),
                string.Format(" Delete From SceneExe Where SceneID={0} ", id), string.Format(" Delete From SceneMusic Where SceneID={0} ", id), string.Format(" Delete From SceneSecurity Where SceneID={0} ", id) }).Result);
            Assert.Equal(0L, Convert.ToInt64(DbHelper.GetScalarObject("select (select count(*) from Scene) + (select count(*) from SceneCommands) + (select count(*) from SceneMusic) + (select count(*) from SceneSecurity)").ObjectValue));
        }

        [Fact]
        public void TaskTimesAndConditionAreSavedEditedAndItsOnOffOrderAnswered()
        {
            // TaskControl's add path with what TaskDetail puts on the entity's lists.
            TaskEntity task = new TaskEntity { Name = "night", Index = 1, Enabled = true, FunctionID = 3 };
            task.listTaskTime.Add(new TaskTimeEntity { Date = "1,2,3,4,5", Hour = 22, Min = 30, index = 1 });
            task.listTaskTime.Add(new TaskTimeEntity { Date = "6,7", Hour = 9, Min = 0, index = 2 });
            task.listTaskCondition.Add(new TaskConditionEntity { DevArea = 1, DevID = 9, CompareMode = 1, value = 18.5, index = 1 });
            task.ID = DataManager.InsertTaskEntity(task);
            foreach (TaskConditionEntity item in task.listTaskCondition)
            {
                item.TaskID = task.ID;
                DataManager.InsertOrUpdataTaskConditionEntity(item);
            }
            foreach (TaskTimeEntity item in task.listTaskTime)
            {
                item.TaskID = task.ID;
                DataManager.InsertOrUpdataTaskTimeEntity(item);
            }
            TaskEntity loaded = DataManager.GetTaskList("", "").Single();
            Assert.Equal(new[] { "周一,周二,周三,周四,周五 22时30分", "周六,周日 9时0分" }, loaded.listTaskTime.Select(t => t.StrDate + " " + t.StrTime));
            Assert.Equal(new object[] { 3, "小于", 18.5 }, new object[] { loaded.FunctionID, loaded.listTaskCondition.Single().StrCompareMode, loaded.listTaskCondition.Single().value });

            // The edit path: TaskDetail's OK deletes a removed stored row, TaskControl saves the
            // rows still listed, updating the stored ones in place.
            TaskTimeEntity removed = loaded.listTaskTime[0];
            loaded.listTaskTime.Remove(removed);
            DataManager.DeleteTaskTimeEntity(removed.ID);
            loaded.listTaskTime[0].Hour = 10;
            loaded.listTaskCondition.Single().value = 20;
            foreach (TaskConditionEntity item in loaded.listTaskCondition)
                DataManager.InsertOrUpdataTaskConditionEntity(item);
            foreach (TaskTimeEntity item in loaded.listTaskTime)
                DataManager.InsertOrUpdataTaskTimeEntity(item);
            TaskEntity edited = DataManager.GetTaskList("", "").Single();
            Assert.Equal(new object[] { "10时0分", 20.0 }, new object[] { edited.listTaskTime.Single().StrTime, edited.listTaskCondition.Single().value });

            // TaskControl's on/off clicks want "OK"; the state reply lists "taskId:state" after its
            // last '*', which only the task state reply carries after "TASK*STATE".
            Assert.Contains("OK", Request(CommandHelper.taskCommand(1, Imei, task.ID, "ON")));
            string state = Request(CommandHelper.GenerateTaskStatusCommandString(1, Imei));
            Assert.Contains("TASK*STATE", state);
            Assert.Equal(task.ID + ":1;#", state.Split('*').Last());
            Assert.Contains("OK", Request(CommandHelper.taskCommand(1, Imei, task.ID, "OFF")));
            Assert.Equal(task.ID + ":0;#", Request(CommandHelper.GenerateTaskStatusCommandString(1, Imei)).Split('*').Last());
        }

        /// <summary>SecurityControl's reading of the check reply.</summary>
        private string AlarmState()
        {
            return Request(CommandHelper.GenerateALARMCheckString()).Replace("*EVLEBEX*SECURITY*CHECK*", "").Replace("#", "");
        }

        [Fact]
        public void ArmAndDisarmAreReflectedByTheCheck()
        {
            Assert.Equal("0", AlarmState());
            Assert.Equal("MessageDic1", CommandHelper2.ReceiptMessageConverter(Request(CommandHelper.GenerateALARMString(0, DateTime.Now))));
            Assert.Equal("255", AlarmState());
            Request(CommandHelper.GenerateDISALARMString(0, DateTime.Now));
            Assert.Equal("0", AlarmState());
            // SecurityDevicesWindow's per-area orders, immediate (mode 0).
            Request(CommandHelper.GenerateALARMString(2, 0, 0));
            Assert.Equal("255", AlarmState());
            Request(CommandHelper.GenerateDISALARMString(2, 0, 0));
            Assert.Equal("0", AlarmState());
        }

        [Fact]
        public void GsmPhoneTakenByTheHostIsKeptInParameters()
        {
            ParameterHelper helper = new ParameterHelper();
            helper.GetParameterTableAllData();
            // GsmControl's phone box is bound to Phone3; the host's echo of the order is success.
            helper.Phone3 = "13900000003";
            string command = CommandHelper.GenerateSetGsmString(3, helper.Phone3);
            Assert.Equal(command, Request(command));
            helper.UseChange(9);
            Assert.Equal("13900000003", ParameterTableHelper.GetParaValue("Phone3"));
        }
    }
}
