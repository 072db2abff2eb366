using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Reflection;
using System.Windows;
using Data.Entities;

namespace Data
{
    /// <summary>
    /// The screens' data access over the shared SqliteHelper, so a closed helper refuses it too:
    /// lists come back empty, inserts give 0 and updates and deletes -1.
    /// A Get*List(wherestr, sortstr) call appends wherestr (an "And ..." fragment or empty) to its
    /// query and orders by sortstr, or by [Index] (by the key where a table has no Index) when
    /// empty.
    /// Insert* writes a new row whatever key the entity holds, sets the new key on it and returns
    /// it; InsertOrUpdate* update the row when its key is above 0, else insert it; Update* and
    /// Delete* return the number of rows changed.
    /// </summary>
    public static class DataManager
    {
        internal const string Closed = "数据库连接已关闭.";

        private static SqliteHelper Helper
        {
            get { return (SqliteHelper)DataHelper.GetDataHelper(); }
        }

        #region 通用读写

        private static object Get(object entity, string property)
        {
            return entity.GetType().GetProperty(property).GetValue(entity, null) ?? DBNull.Value;
        }

        /// <summary>
        /// Fills an entity from a row: each column sets the writable property of the same name
        /// (any case); null columns leave the entity's default.
        /// </summary>
        private static T Load<T>(DataRow row) where T : new()
        {
            T entity = new T();
            foreach (DataColumn column in row.Table.Columns)
            {
                PropertyInfo property = typeof(T).GetProperty(column.ColumnName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (property == null || !property.CanWrite || row.IsNull(column)) continue;
                Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                property.SetValue(entity, Convert.ChangeType(row[column], type), null);
            }
            return entity;
        }

        internal static List<T> Query<T>(string sql, params SQLiteParameter[] parameters) where T : new()
        {
            DataSet ds = Helper.GetDateSet(sql, parameters);
            if (ds.Tables.Count == 0) return new List<T>();
            return ds.Tables[0].Rows.Cast<DataRow>().Select(Load<T>).ToList();
        }

        private static List<T> Select<T>(string columnsFrom, string wherestr, string sortstr, string defaultSort) where T : new()
        {
            return Query<T>("select " + columnsFrom + " where 1=1 " + wherestr + " order by " + (string.IsNullOrEmpty(sortstr) ? defaultSort : sortstr));
        }

        /// <summary>
        /// Inserts the entity's properties named by columns (the column has the property's name)
        /// and sets the new row's id on its key property.
        /// </summary>
        internal static int Insert(string table, string key, object entity, params string[] columns)
        {
            string sql = string.Format("insert into [{0}] ([{1}]) values (@{2}); select last_insert_rowid();",
                table, string.Join("],[", columns), string.Join(",@", columns));
            object id = Helper.GetScalarObject(sql, columns.Select(c => new SQLiteParameter("@" + c, Get(entity, c))).ToArray());
            if (id == null) return 0;
            entity.GetType().GetProperty(key).SetValue(entity, Convert.ToInt32(id), null);
            return Convert.ToInt32(id);
        }

        internal static int Update(string table, string key, object entity, params string[] columns)
        {
            string sql = string.Format("update [{0}] set {1} where [{2}]=@{2}",
                table, string.Join(",", columns.Select(c => "[" + c + "]=@" + c)), key);
            return Helper.ExecuteCommand(sql, columns.Concat(new[] { key }).Select(c => new SQLiteParameter("@" + c, Get(entity, c))).ToArray());
        }

        /// <summary>
        /// Updates the row when the entity's key is above 0, else inserts it; returns the key, or
        /// 0 when the database refused.
        /// </summary>
        internal static int Save(string table, string key, object entity, params string[] columns)
        {
            int id = Convert.ToInt32(Get(entity, key));
            if (id <= 0) return Insert(table, key, entity, columns);
            return Update(table, key, entity, columns) < 0 ? 0 : id;
        }

        /// <summary>
        /// Runs the statements (each may name @id) with id as their one value.
        /// </summary>
        internal static int Execute(int id, params string[] statements)
        {
            return Helper.ExecuteCommand(string.Join(";", statements), new SQLiteParameter("@id", id));
        }

        internal static int Delete(string table, string column, int id)
        {
            return Execute(id, string.Format("delete from [{0}] where [{1}]=@id", table, column));
        }

        #endregion

        #region 区域

        private static readonly string[] AreaColumns = { "AreaName", "ParentAreaID", "Index", "ImgIco" };

        public static List<AreaEntity> GetAreaEntityList(string wherestr, string sortstr)
        {
            return Select<AreaEntity>("* from Area", wherestr, sortstr, "[Index]");
        }

        /// <summary>
        /// The areas with each area's devices in its DeviceList, in Index order.
        /// </summary>
        public static List<AreaEntity> GetAreaAndDeviceList(string wherestr, string sortstr)
        {
            List<AreaEntity> areas = GetAreaEntityList(wherestr, sortstr);
            List<DeviceEntity> devices = GetDeviceEntityList(string.Empty, string.Empty);
            foreach (AreaEntity area in areas)
                foreach (DeviceEntity device in devices.Where(d => d.AreaID == area.AreaID))
                    area.DeviceList.Add(device);
            return areas;
        }

        public static int InsertAreaEntity(AreaEntity entity)
        {
            return Insert("Area", "AreaID", entity, AreaColumns);
        }

        public static int UpdateAreaEntity(AreaEntity entity)
        {
            return Update("Area", "AreaID", entity, AreaColumns);
        }

        public static int DeleteAreaEntity(int areaID)
        {
            return Delete("Area", "AreaID", areaID);
        }

        #endregion

        #region 设备

        private static readonly string[] DeviceColumns = { "DeviceName", "AreaID", "DeviceTypeID", "Index", "Enabled", "ImgIco", "Addr", "IrdaID", "IrdaModule" };

        /// <summary>
        /// Devices with their area and type names, each with its own commands of its type in
        /// CommandList (as DeviceDetail lists them); wherestr may name Devices' columns bare or as
        /// Devices.Column.
        /// </summary>
        public static List<DeviceEntity> GetDeviceEntityList(string wherestr, string sortstr)
        {
            List<DeviceEntity> devices = Select<DeviceEntity>("Devices.*, (select AreaName from Area where Area.AreaID=Devices.AreaID) as AreaName, " +
                "(select DeviceTypeName from DeviceType where DeviceType.ID=Devices.DeviceTypeID) as DeviceTypeName from Devices", wherestr, sortstr, "[Index]");
            foreach (DeviceEntity device in devices)
                device.CommandList = new ObservableCollection<CommandEntity>(Query<CommandEntity>("select " + CommandFrom + " where DeviceTypeID=@type and DeviceID=@id order by [Index]",
                    new SQLiteParameter("@type", device.DeviceTypeID), new SQLiteParameter("@id", device.ID)));
            return devices;
        }

        public static int InsertDeviceEntity(DeviceEntity entity)
        {
            return Insert("Devices", "ID", entity, DeviceColumns);
        }

        public static int UpdateDeviceEntity(DeviceEntity entity)
        {
            return Update("Devices", "ID", entity, DeviceColumns);
        }

        /// <summary>
        /// Deletes the device with its scene commands and task conditions, as the device list does,
        /// and with its own commands, combined commands, camera settings and lock users.
        /// </summary>
        public static int DeleteDeviceEntity(int id)
        {
            return Execute(id, "delete from Devices where ID=@id", "delete from SceneCommands where DeviceID=@id", "delete from TaskCondition where DevID=@id",
                "delete from Command where DeviceID=@id", "delete from ComcmdDetail where ComCmdID in (select ID from Comcmd where DevID=@id)",
                "delete from Comcmd where DevID=@id", "delete from IPVideoMonitor where DeviceID=@id", "delete from LockUser where LockDevID=@id");
        }

        /// <summary>
        /// The device's camera settings; a new one (INDEX 0) when it has none.
        /// </summary>
        public static IPVideoMonitorSettingClass GetVedio(int deviceID)
        {
            return Query<IPVideoMonitorSettingClass>("select * from IPVideoMonitor where DeviceID=@id and DeviceID>0", new SQLiteParameter("@id", deviceID)).FirstOrDefault()
                ?? new IPVideoMonitorSettingClass { DeviceID = deviceID };
        }

        /// <summary>
        /// Stores the camera settings as the device's: a new row, or an update of the loaded one.
        /// </summary>
        public static int InsertVedioEntity(int deviceID, IPVideoMonitorSettingClass video)
        {
            video.DeviceID = deviceID;
            return video.SaveRow() ? video.INDEX : 0;
        }

        #endregion

        #region 命令

        private static readonly string[] CommandColumns = { "DeviceTypeID", "DeviceID", "CommandName", "CommandDisplayName", "CommandTypeValue", "Index", "Enabled", "ImgIco" };

        private const string CommandFrom = "Command.*, (select DeviceTypeName from DeviceType where DeviceType.ID=Command.DeviceTypeID) as DeviceTypeName from Command";

        public static List<CommandEntity> GetCommandEntityList(string wherestr, string sortstr)
        {
            return Select<CommandEntity>(CommandFrom, wherestr, sortstr, "[Index]");
        }

        /// <summary>
        /// Adds the commands of the device's type that deviceID owns (0: the type's own) to its
        /// CommandList.
        /// </summary>
        public static void AddDeviceCommands(DeviceEntity device, int deviceID)
        {
            foreach (CommandEntity command in Query<CommandEntity>("select " + CommandFrom + " where DeviceTypeID=@type and DeviceID=@device order by [Index]",
                new SQLiteParameter("@type", device.DeviceTypeID), new SQLiteParameter("@device", deviceID)))
            {
                command.DeviceName = device.DeviceName;
                command.DeviceTypeName = device.DeviceTypeName;
                device.CommandList.Add(command);
            }
        }

        public static int InsertCommandEntity(CommandEntity entity)
        {
            return Insert("Command", "ID", entity, CommandColumns);
        }

        public static int UpdateCommandEntity(CommandEntity entity)
        {
            return Update("Command", "ID", entity, CommandColumns);
        }

        /// <summary>
        /// Deletes the command whose CommandTypeID (its ID) is given.
        /// </summary>
        public static int DeleteCommandEntity(int commandTypeID)
        {
            return Delete("Command", "ID", commandTypeID);
        }

        /// <summary>
        /// Deletes the commands the device owns itself; its type's commands stay.
        /// </summary>
        public static int DeleteCommandEntityList(int deviceID)
        {
            return Delete("Command", "DeviceID", deviceID);
        }

        /// <summary>
        /// Stores the device's CommandList as its own commands once DeleteCommandEntityList has
        /// removed the old rows (a row it owned comes back under its ID, which combined commands
        /// and scenes name), then its combined commands with their steps.
        /// </summary>
        public static void SaveDeviceCommands(DeviceEntity device)
        {
            foreach (CommandEntity command in device.CommandList)
            {
                bool owned = command.ID > 0 && command.DeviceID == device.ID;
                command.DeviceID = device.ID;
                Insert("Command", "ID", command, owned ? CommandColumns.Concat(new[] { "ID" }).ToArray() : CommandColumns);
            }
            foreach (ComcmdEntity comcmd in device.ListComcmd)
            {
                comcmd.DevID = device.ID;
                InsertOrUpdateComcmdEntity(comcmd);
                foreach (ComcmdDetailEntity step in comcmd.ListComcmdDetail)
                {
                    step.ComCmdID = comcmd.ID;
                    step.DevID = device.ID;
                    InsertOrUpdateComcmdDetailEntity(step);
                }
            }
        }

        /// <summary>
        /// The value for a new infrared command: the smallest number from 1 that none of the
        /// device's commands uses, so learned slots freed by a delete are used again.
        /// </summary>
        public static string GetCommandValueForIR(List<string> values)
        {
            int value = 1;
            while (values.Contains(value.ToString())) value++;
            return value.ToString();
        }

        public static List<ComcmdEntity> GetComcmdEntityList(string wherestr, string sortstr)
        {
            return Select<ComcmdEntity>("* from Comcmd", wherestr, sortstr, "[Index]");
        }

        /// <summary>
        /// Combined-command steps, each with its command's display name.
        /// </summary>
        public static List<ComcmdDetailEntity> GetComcmdDetailEntityList(string wherestr, string sortstr)
        {
            return Select<ComcmdDetailEntity>("ComcmdDetail.*, (select CommandDisplayName from Command where Command.ID=ComcmdDetail.CommandTypeID) as CommandTypeDisplayName from ComcmdDetail", wherestr, sortstr, "[Index]");
        }

        public static int InsertOrUpdateComcmdEntity(ComcmdEntity entity)
        {
            return Save("Comcmd", "ID", entity, "DevID", "DispName", "aliasName", "Index", "Description", "ImgIco");
        }

        public static int InsertOrUpdateComcmdDetailEntity(ComcmdDetailEntity entity)
        {
            return Save("ComcmdDetail", "ID", entity, "ComCmdID", "CommandTypeID", "DevID", "Delay", "Index", "Description");
        }

        /// <summary>
        /// Deletes the combined command with its steps.
        /// </summary>
        public static int DeleteComcmdEntity(int id)
        {
            return Execute(id, "delete from Comcmd where ID=@id", "delete from ComcmdDetail where ComCmdID=@id");
        }

        public static int DeleteComcmdDetailEntity(int id)
        {
            return Delete("ComcmdDetail", "ID", id);
        }

        #endregion

        #region 设备类型

        private static readonly string[] DeviceTypeColumns = { "DeviceTypeName", "DeviceGRPID", "Index", "ImgIco" };

        public static List<DeviceTypeEntity> GetDeviceTypeEntityList(string wherestr, string sortstr)
        {
            return Select<DeviceTypeEntity>("* from DeviceType", wherestr, sortstr, "[Index]");
        }

        public static List<DeviceTypeGrpEntity> GetDeviceTypeGrpEntityList(string wherestr, string sortstr)
        {
            return Select<DeviceTypeGrpEntity>("* from DeviceTypeGrp", wherestr, sortstr, "[Index]");
        }

        public static int InsertDeviceTypeEntity(DeviceTypeEntity entity)
        {
            return Insert("DeviceType", "ID", entity, DeviceTypeColumns);
        }

        public static int UpdateDeviceTypeEntity(DeviceTypeEntity entity)
        {
            return Update("DeviceType", "ID", entity, DeviceTypeColumns);
        }

        public static int DeleteDeviceTypeEntity(DeviceTypeEntity entity)
        {
            return Delete("DeviceType", "ID", entity.ID);
        }

        #endregion

        #region 场景

        /// <summary>
        /// Scenes with their area name and their command, music and security rows.
        /// </summary>
        public static List<SceneEntity> GetSceneList(string wherestr, string sortstr)
        {
            List<SceneEntity> scenes = Select<SceneEntity>("Scene.*, (select AreaName from Area where Area.AreaID=Scene.AreaID) as AreaName from Scene", wherestr, sortstr, "[Index]");
            List<SceneCommandEntity> commands = Query<SceneCommandEntity>("select * from SceneCommands order by [Index]");
            List<SceneMusicEntity> musics = Query<SceneMusicEntity>("select * from SceneMusic order by ID");
            List<SceneSecurityEntity> securities = Query<SceneSecurityEntity>("select SceneSecurity.*, (select AreaName from Area where Area.AreaID=SceneSecurity.SecurityAreaID) as AreaName from SceneSecurity order by ID");
            foreach (SceneEntity scene in scenes)
            {
                commands.Where(c => c.SceneID == scene.SceneID).ToList().ForEach(scene.SceneCommandList.Add);
                musics.Where(m => m.SceneID == scene.SceneID).ToList().ForEach(scene.SceneMusicList.Add);
                securities.Where(s => s.SceneID == scene.SceneID).ToList().ForEach(scene.SceneSecurityList.Add);
            }
            return scenes;
        }

        private static readonly string[] SceneColumns = { "SceneName", "SceneDisplayName", "AreaID", "Index", "Enabled", "ImgIco", "IsSecvice" };

        public static int InsertSceneEntity(SceneEntity entity)
        {
            return Insert("Scene", "SceneID", entity, SceneColumns);
        }

        public static int UpdateSceneEntity(SceneEntity entity)
        {
            return Update("Scene", "SceneID", entity, SceneColumns);
        }

        public static int InsertSceneCommandEntity(SceneCommandEntity entity)
        {
            return Insert("SceneCommands", "SceneCommandID", entity, "SceneID", "AreaID", "DeviceID", "CommandID", "CMDValue", "SceneCommandDelay", "Index", "Enabled", "Description");
        }

        public static int InsertSceneMusicEntity(SceneMusicEntity entity)
        {
            return Insert("SceneMusic", "ID", entity, "SceneID", "Area", "Mode", "Volume", "MusicCMD", "MusicName");
        }

        public static int InsertSceneSecurityEntity(SceneSecurityEntity entity)
        {
            return Insert("SceneSecurity", "ID", entity, "SceneID", "SecurityAreaID", "SecurityCMD", "SecurityDelay");
        }

        public static int DeleteSceneCommandEntityBySceneID(int sceneID)
        {
            return Delete("SceneCommands", "SceneID", sceneID);
        }

        public static int DeleteSceneMusicEntityBySceneID(int sceneID)
        {
            return Delete("SceneMusic", "SceneID", sceneID);
        }

        public static int DeleteSceneSecurityEntityBySceneID(int sceneID)
        {
            return Delete("SceneSecurity", "SceneID", sceneID);
        }

        #endregion

        #region 任务

        /// <summary>
        /// Tasks with their area name, conditions and times. A task whose stored State is 1 (set
        /// on after the host's OK) shows its on image.
        /// </summary>
        public static List<TaskEntity> GetTaskList(string wherestr, string sortstr)
        {
            List<TaskEntity> tasks = Select<TaskEntity>("Task.*, (select AreaName from Area where Area.AreaID=Task.AreaID) as AreaName from Task", wherestr, sortstr, "[Index]");
            List<TaskConditionEntity> conditions = Query<TaskConditionEntity>("select TaskCondition.*, (select AreaName from Area where Area.AreaID=TaskCondition.DevArea) as AreaName, " +
                "(select DeviceName from Devices where Devices.ID=TaskCondition.DevID) as DeviceName from TaskCondition order by [Index]");
            List<TaskTimeEntity> times = Query<TaskTimeEntity>("select * from TaskTime order by [Index]");
            List<int> on = Query<TaskEntity>("select ID from Task where State=1").Select(t => t.ID).ToList();
            foreach (TaskEntity task in tasks)
            {
                task.listTaskCondition = conditions.Where(c => c.TaskID == task.ID).ToList();
                task.listTaskTime = times.Where(t => t.TaskID == task.ID).ToList();
                if (on.Contains(task.ID))
                {
                    task.OnVisibility = Visibility.Visible;
                    task.OffVisibility = Visibility.Collapsed;
                }
            }
            return tasks;
        }

        private static readonly string[] TaskColumns = { "Name", "Type", "FunctionID", "ExecStyle", "Index", "Enabled", "ImgIco", "AreaID" };

        public static int InsertTaskEntity(TaskEntity entity)
        {
            return Insert("Task", "ID", entity, TaskColumns);
        }

        public static int UpdateTaskEntity(TaskEntity entity)
        {
            return Update("Task", "ID", entity, TaskColumns);
        }

        public static int InsertOrUpdataTaskConditionEntity(TaskConditionEntity entity)
        {
            return Save("TaskCondition", "ID", entity, "TaskID", "DevArea", "DevID", "CompareMode", "value", "index", "Description");
        }

        public static int InsertOrUpdataTaskTimeEntity(TaskTimeEntity entity)
        {
            return Save("TaskTime", "ID", entity, "TaskID", "compareMode", "Date", "Hour", "Min", "index", "Priority");
        }

        public static int DeleteTaskConditionEntity(int id)
        {
            return Delete("TaskCondition", "ID", id);
        }

        public static int DeleteTaskTimeEntity(int id)
        {
            return Delete("TaskTime", "ID", id);
        }

        #endregion

        #region 用户和用户组

        private static readonly string[] UserColumns = { "UserID", "UserName", "Password", "UserType", "GRPID" };

        public static List<UserEntity> GetUserList(string wherestr, string sortstr)
        {
            return Select<UserEntity>("* from [User]", wherestr, sortstr, "ID");
        }

        public static int InsertUserEntity(UserEntity entity)
        {
            return Insert("User", "ID", entity, UserColumns);
        }

        public static int UpdateUserEntity(UserEntity entity)
        {
            return Update("User", "ID", entity, UserColumns);
        }

        public static int DeleteUserEntity(int id)
        {
            return Delete("User", "ID", id);
        }

        public static List<UserGRPEntity> GetUserGRPList(string wherestr, string sortstr)
        {
            return Select<UserGRPEntity>("* from UserGRP", wherestr, sortstr, "GRPID");
        }

        /// <summary>
        /// A group without a number (GRPID 0) gets the next free one, which is set on it.
        /// </summary>
        public static int InsertUserGRPEntity(UserGRPEntity entity)
        {
            if (entity.GRPID <= 0)
                entity.GRPID = Convert.ToInt32(Helper.GetScalarObject("select ifnull(max(GRPID), 0) + 1 from UserGRP"));
            return Insert("UserGRP", "ID", entity, "GRPID", "Name", "Descript");
        }

        public static int UpdateUserGRPEntity(UserGRPEntity entity)
        {
            return Update("UserGRP", "ID", entity, "GRPID", "Name", "Descript");
        }

        /// <summary>
        /// Deletes the group with its area rights.
        /// </summary>
        public static int DeleteUserGRPEntity(int id)
        {
            return Execute(id, "delete from GRPAuth where GRPID=(select GRPID from UserGRP where ID=@id)", "delete from UserGRP where ID=@id");
        }

        /// <summary>
        /// The areas the group may use.
        /// </summary>
        public static List<AreaEntity> GetGrpAuthAreaID(int grpID)
        {
            return Query<AreaEntity>("select * from Area where AreaID in (select AreaID from GRPAuth where GRPID=@id) order by [Index]", new SQLiteParameter("@id", grpID));
        }

        /// <summary>
        /// Replaces the group's area rights with areaIDs.
        /// </summary>
        public static int InsertGRPAuth(int grpID, List<int> areaIDs)
        {
            Delete("GRPAuth", "GRPID", grpID);
            foreach (int areaID in areaIDs)
                Helper.ExecuteCommand("insert into GRPAuth (GRPID, AreaID) values (@grp, @area)", new SQLiteParameter("@grp", grpID), new SQLiteParameter("@area", areaID));
            return areaIDs.Count;
        }

        #endregion

        #region 主机、GSM场景和探测器

        public static List<HostEntity> GetHostList(string wherestr, string sortstr)
        {
            return Select<HostEntity>("* from Host", wherestr, sortstr, "ID");
        }

        public static int InsertHostEntity(HostEntity entity)
        {
            return Insert("Host", "ID", entity, "devID", "Name", "ProVersion", "IP", "communicateType");
        }

        /// <summary>
        /// Deletes a host by its devID, the key HostControl's rows are written and found by.
        /// </summary>
        public static int DeleteHostEntity(string devID)
        {
            return Helper.ExecuteCommand("delete from [Host] where [devID]=@devID", new SQLiteParameter("@devID", devID));
        }

        private static readonly string[] GsmSceneColumns = { "Name", "SceneName", "Index", "Enabled" };

        public static List<GsmSceneEntity> GetGsmSceneList(string wherestr, string sortstr)
        {
            return Select<GsmSceneEntity>("* from GsmScene", wherestr, sortstr, "[Index]");
        }

        public static int InsertGsmSceneEntity(GsmSceneEntity entity)
        {
            return Insert("GsmScene", "ID", entity, GsmSceneColumns);
        }

        public static int UpdateGsmSceneEntity(GsmSceneEntity entity)
        {
            return Update("GsmScene", "ID", entity, GsmSceneColumns);
        }

        public static int DeleteGsmSceneEntity(int id)
        {
            return Delete("GsmScene", "ID", id);
        }

        private static readonly string[] DetectorColumns = { "Name", "Index", "Enabled", "ImgIco" };

        public static List<DetectorEntity> GetDetectorList(string wherestr, string sortstr)
        {
            return Select<DetectorEntity>("* from Detector", wherestr, sortstr, "[Index]");
        }

        public static int InsertDetectorEntity(DetectorEntity entity)
        {
            return Insert("Detector", "ID", entity, DetectorColumns);
        }

        public static int UpdateDetectorEntity(DetectorEntity entity)
        {
            return Update("Detector", "ID", entity, DetectorColumns);
        }

        public static int DeleteDetectorEntity(int id)
        {
            return Delete("Detector", "ID", id);
        }

        #endregion
    }
}
