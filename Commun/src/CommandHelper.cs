using System;
using System.Globalization;
using Data;

namespace Commun
{
    /// <summary>
    /// 主机指令: builds the requests sent to the host, each "*HA*{uid}*{IMEI}*VERB*args#" as in
    /// DeviceOrderCode. Builders that take no IMEI use the one the login stored in Parameters.
    /// </summary>
    public static partial class CommandHelper
    {
        /// <summary>
        /// Date and time as the host writes them: "2024/05/01:13/45/00".
        /// </summary>
        private const string TimeFormat = "yyyy/MM/dd:HH/mm/ss";

        private static string Message(object uid, string imei, params object[] fields)
        {
            return string.Format("*HA*{0}*{1}*{2}#", uid, imei, string.Join("*", fields));
        }

        /// <summary>
        /// The IMEI the login stored in Parameters.
        /// </summary>
        private static string Imei
        {
            get { return ParameterTableHelper.GetParaValue("IMEI"); }
        }

        private static string Host(params object[] fields)
        {
            return Message(1, Imei, fields);
        }

        private static string Time(DateTime time)
        {
            return time.ToString(TimeFormat, CultureInfo.InvariantCulture);
        }

        #region 带IMEI的指令

        /// <summary>
        /// 用户指令: action CHECK, LIST, ADD, UPDATE, DELETE or GROUP; password is the MD5 the
        /// screens compute; userType is the type (UPDATE, ADD) or the group (GROUP).
        /// </summary>
        public static string accessCommand(short uid, string imei, string action, string userName, string password, int userType = 0)
        {
            return Message(uid, imei, "ACCESS", action, userName, password, userType);
        }

        /// <summary>
        /// 设备控制: value is the new state (0 off, 255 on, a level or a colour).
        /// </summary>
        public static string deviceCommand(short uid, string imei, int areaId, int deviceTypeId, int deviceId, int value)
        {
            return Message(uid, imei, "DEVICE", areaId, deviceTypeId, deviceId, value);
        }

        /// <summary>
        /// 场景执行: mode 1 runs the scene, 2 forces it.
        /// </summary>
        public static string sceneCommand(short uid, string imei, int sceneId, int mode)
        {
            return Message(uid, imei, "SCENE", sceneId, mode);
        }

        /// <summary>
        /// 任务开关: action ON or OFF.
        /// </summary>
        public static string taskCommand(short uid, string imei, int taskId, string action)
        {
            return Message(uid, imei, "TASK", taskId, action);
        }

        public static string GenerateTaskStatusCommandString(short uid, string imei)
        {
            return Message(uid, imei, "TASK", "STATE");
        }

        /// <summary>
        /// 学习设备地址: the reply's field 5 is the address.
        /// </summary>
        public static string deviceCMDStudy(short uid, string imei, int areaId, int deviceTypeId, int deviceId)
        {
            return Message(uid, imei, "CMDSTUDY", areaId, deviceTypeId, deviceId);
        }

        public static string GetUserIDCommand(short uid, string imei)
        {
            return Message(uid, imei, "USERID", "GET");
        }

        public static string SetUserIDCommand(short uid, string imei, string userId)
        {
            return Message(uid, imei, "USERID", "SET", userId);
        }

        public static string SetMusicPlayCommand(short uid, string imei, int areaId, string musicName)
        {
            return Message(uid, imei, "MUSIC", areaId, "PLAY", musicName);
        }

        public static string SetMusicPAUSECommand(short uid, string imei, int areaId)
        {
            return Message(uid, imei, "MUSIC", areaId, "PAUSE");
        }

        public static string SetMusicStopCommand(short uid, string imei, int areaId)
        {
            return Message(uid, imei, "MUSIC", areaId, "STOP");
        }

        public static string SetMusicNEXTCommand(short uid, string imei, int areaId)
        {
            return Message(uid, imei, "MUSIC", areaId, "NEXT");
        }

        public static string SetMusicPREVCommand(short uid, string imei, int areaId)
        {
            return Message(uid, imei, "MUSIC", areaId, "PREV");
        }

        public static string SetMusicVOLUMECommand(short uid, string imei, int areaId, int volume)
        {
            return Message(uid, imei, "MUSIC", areaId, "VOLUME", volume);
        }

        /// <summary>
        /// playMode 1 to 4, as the play-type box lists them.
        /// </summary>
        public static string SetMusicPlayModeCommand(short uid, string imei, int areaId, int playMode)
        {
            return Message(uid, imei, "MUSIC", areaId, "MODE", playMode);
        }

        /// <summary>
        /// equipmentType goes where the other commands carry the uid (EquipmentType.Host).
        /// </summary>
        public static string GenerateGetTIMEString(int equipmentType, string imei)
        {
            return Message(equipmentType, imei, "GETTIME");
        }

        public static string GenerateSetTIMEString(int equipmentType, string imei, DateTime time)
        {
            return Message(equipmentType, imei, "SETTIME", Time(time));
        }

        #endregion

        #region 设备参数

        public static string GenerateGetIPString()
        {
            return Host("GETIP");
        }

        public static string GenerateGetPORTString()
        {
            return Host("GETPORT");
        }

        public static string GenerateREBOOTString()
        {
            return Host("REBOOT");
        }

        public static string GenerateResetString()
        {
            return Host("RESET");
        }

        public static string GenerateGetDataVersionString()
        {
            return Host("GETDATAVERSION");
        }

        public static string GenerateGetUserIDString()
        {
            return Host("GETUSERID");
        }

        public static string GenerateSetUserIDString(int userId)
        {
            return Host("SETUSERID", userId);
        }

        /// <summary>
        /// GSM报警电话: index 1 to 5.
        /// </summary>
        public static string GenerateGetGsmString(int index)
        {
            return Host("GETGSM", index);
        }

        public static string GenerateSetGsmString(int index, string phone)
        {
            return Host("SETGSM", index, phone);
        }

        /// <summary>
        /// 学习红外码: the whole reply is the code.
        /// </summary>
        public static string GenerateStudyString()
        {
            return Host("STUDY");
        }

        #endregion

        #region 用户

        public static string GetUserList()
        {
            return Host("USER", "LIST");
        }

        public static string AddUser(string userName, string password, bool isAdmin)
        {
            return Host("USER", "ADD", userName, password, isAdmin ? 1 : 0);
        }

        public static string UpdateUser(string userName, string password, bool isAdmin)
        {
            return Host("USER", "UPDATE", userName, password, isAdmin ? 1 : 0);
        }

        public static string DeleteUser(string userName)
        {
            return Host("USER", "DELETE", userName);
        }

        public static string CheckPassword(string userName, string password)
        {
            return Host("USER", "CHECK", userName, password);
        }

        #endregion

        #region 音乐

        /// <summary>
        /// 音乐列表: listType is passed on as the screens give it.
        /// </summary>
        public static string GenerateMuiscGetListString(int listType)
        {
            return Host("MP3", "LIST", listType);
        }

        public static string GenerateMusicPLAYString(string musicName, string playMode)
        {
            return Host("MP3", "PLAY", musicName, playMode);
        }

        public static string GenerateMusicPAUSEString()
        {
            return Host("MP3", "PAUSE");
        }

        public static string GenerateMusicSTOPString()
        {
            return Host("MP3", "STOP");
        }

        public static string GenerateMusicNEXTString()
        {
            return Host("MP3", "NEXT");
        }

        public static string GenerateMusicPREVString()
        {
            return Host("MP3", "PREV");
        }

        public static string GenerateMusicVOLUMEString(int volume)
        {
            return Host("MP3", "VOLUME", volume);
        }

        #endregion

        #region 安防

        public static string GenerateALARMCheckString()
        {
            return Host("SECURITY", "CHECK");
        }

        /// <summary>
        /// 布防: switchFlag 0 now, 1 at time.
        /// </summary>
        public static string GenerateALARMString(int switchFlag, DateTime time)
        {
            return Host("ALARM", switchFlag, Time(time));
        }

        /// <summary>
        /// 区域布防: mode 0 now, 1 after time minutes.
        /// </summary>
        public static string GenerateALARMString(int areaType, int mode, int time)
        {
            return Host("ALARM", areaType, mode, time);
        }

        public static string GenerateDISALARMString(int switchFlag, DateTime time)
        {
            return Host("DISALARM", switchFlag, Time(time));
        }

        public static string GenerateDISALARMString(int areaType, int mode, int time)
        {
            return Host("DISALARM", areaType, mode, time);
        }

        #endregion
    }
}
