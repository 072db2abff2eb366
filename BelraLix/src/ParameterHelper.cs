/*
 * Keeps the program's named settings in two linked forms: a list of name/value rows loaded from a
 * parameter table, and one typed, change-notifying property per setting that the UI can bind to.
 * GetParameterTableAllData has to run first. It replaces ParameterList with the rows returned by
 * Data.ParameterTableHelper and parses each row's text into the matching property. Saving runs the
 * other way: UseChange reads a group of properties and passes each one to ChangeParameterValue,
 * which writes the text to the database and then to the matching row in ParameterList. Every row
 * key is the ToString of a Parameters member, so the enum member names and the table's row names
 * must stay identical.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace BelraLix
{
    /// <summary>
    /// Every setter stores the value and then raises PropertyChanged with the property's own name,
    /// even when the value has not changed. Bound views therefore refresh on each assignment,
    /// including each one made while rows are parsed during loading.
    /// </summary>
    public class ParameterHelper : INotifyPropertyChanged
    {
        /// <summary>
        /// Member names are the keys themselves: code matches rows by comparing ParaName with the
        /// member's ToString. Renaming a member changes its key, and rows stored under the old name
        /// then match no branch when loading and no row when saving.
        /// </summary>
        public enum Parameters
        {
            NetMode,
            IntranetIP,
            IntranetPort,
            OuterNetIP,
            OuterNetPort,
            HostIP,
            HostSubnetMask,
            HostDefaultGateway,
            HostPort,
            FrontColor,
            Opacity,
            SkinImg,
            AppVersion,
            ContextTel,
            Web,
            Address,
            IsDisplayDeviceType,
            LastUserName,
            LastPassword,
            CurrentUser,
            FtpUserName,
            FtpPassword,
            FtpServicePort,
            UserID,
            IsSavePassword,
            IsAutoLogin,
            DataVersion,
            Cam1ip,
            Camip1port,
            Cam1username,
            Cam1userpasswd,
            IMEI,
            Phone1,
            Phone2,
            Phone3,
            Phone4,
            Phone5
        }
        /// <summary>
        /// Backing fields start at the type defaults (null for strings, 0 for ints) unless given a
        /// value below. The properties return these values before GetParameterTableAllData has run,
        /// and also when the table has no row for a setting.
        /// </summary>
        private int _NetMode;
        private string _IntranetIP;
        private int _IntranetPort;
        private string _OuterNetIP;
        private int _OuterNetPort;
        private string _HostIP;
        private string _HostSubnetMask;
        private string _HostDefaultGateway;
        private int _HostPort;
        private string _FrontColor;
        /// <summary>
        /// Starts at 1 rather than the double default of 0, so a table with no Opacity row leaves
        /// the property at 1.
        /// </summary>
        private double _Opacity = 1;
        private string _SkinImg;
        private string _AppVersion;
        private string _ContextTel;
        private string _Web;
        private string _Address;
        private bool _IsDisplayDeviceType = false;
        /// <summary>
        /// The last-login name and password start as empty strings, not null, and so do the camera
        /// and IMEI fields below.
        /// </summary>
        private string _userName = string.Empty;
        private string _password = string.Empty;
        /// <summary>
        /// No branch in GetParameterTableAllData and no case in UseChange reads or writes this
        /// field, so it changes only through its property setter and never from a table row.
        /// </summary>
        private Data.UserEntity _currentUserEntity = null;
        private string _FtpUserName;
        private string _FtpPassword;
        private int _FtpServicePort;
        private int _UserID;
        private string _dataVersion;
        /// <summary>
        /// Has no Parameters member, so it is never loaded from or saved to the table.
        /// ChangeDataVersion sets it back to false.
        /// </summary>
        private bool _isDataUpdate = false;
        /// <summary>
        /// Saving the password and auto-login both default to true when the table has no row for
        /// them.
        /// </summary>
        private bool _isSavePassword = true;
        private bool _isAutoLogin = true;
        /// <summary>
        /// These fields back Cam1ip, Camip1port, Cam1username and Cam1userpasswd. The camera port
        /// is kept as a string, unlike the other ports.
        /// </summary>
        private string _videoIP = string.Empty;
        private string _videoPort = string.Empty;
        private string _videoUserName = string.Empty;
        private string _videoPassword = string.Empty;
        private string _IMEI = string.Empty;
        private string _Phone1;
        private string _Phone2;
        private string _Phone3;
        private string _Phone4;
        private string _Phone5;

        /// <summary>
        /// Starts as an empty list, so GetParameterValue can run before loading and simply returns
        /// null. GetParameterTableAllData later replaces this instance with the list it gets from
        /// the database, so code still holding the old list object will not see the loaded rows.
        /// </summary>
        private List<Data.ParameterEntity> _parameterList = new List<Data.ParameterEntity>();
        /// <summary>
        /// 网络模式 1 内网 2 外网
        /// </summary>
        public int NetMode { get { return _NetMode; } set { _NetMode = value; OnPropertyChanged("NetMode"); } }
        /// <summary>
        /// 内网IP地址
        /// </summary>
        public string IntranetIP { get { return _IntranetIP; } set { _IntranetIP = value; OnPropertyChanged("IntranetIP"); } }
        /// <summary>
        /// 内网端口
        /// </summary>
        public int IntranetPort { get { return _IntranetPort; } set { _IntranetPort = value; OnPropertyChanged("IntranetPort"); } }
        /// <summary>
        /// 外网IP地址
        /// </summary>
        public string OuterNetIP { get { return _OuterNetIP; } set { _OuterNetIP = value; OnPropertyChanged("OuterNetIP"); } }
        /// <summary>
        /// 外网端口
        /// </summary>
        public int OuterNetPort { get { return _OuterNetPort; } set { _OuterNetPort = value; OnPropertyChanged("OuterNetPort"); } }
        /// <summary>
        /// 端口IP
        /// </summary>
        public string HostIP { get { return _HostIP; } set { _HostIP = value; OnPropertyChanged("HostIP"); } }
        /// <summary>
        /// 端口子网掩码
        /// </summary>
        public string HostSubnetMask { get { return _HostSubnetMask; } set { _HostSubnetMask = value; OnPropertyChanged("HostSubnetMask"); } }
        /// <summary>
        /// 端口所在网关地址
        /// </summary>
        public string HostDefaultGateway { get { return _HostDefaultGateway; } set { _HostDefaultGateway = value; OnPropertyChanged("HostDefaultGateway"); } }
        /// <summary>
        /// 端口
        /// </summary>
        public int HostPort { get { return _HostPort; } set { _HostPort = value; OnPropertyChanged("HostPort"); } }

        /// <summary>
        /// Stored and loaded as plain text with no parsing. Opacity, by contrast, goes through
        /// double.ToString and double.Parse.
        /// </summary>
        public string FrontColor { get { return _FrontColor; } set { _FrontColor = value; OnPropertyChanged("FrontColor"); } }
        /// <summary>
        /// 背景图
        /// </summary>
        public string SkinImg { get { return _SkinImg; } set { _SkinImg = value; OnPropertyChanged("SkinImg"); } }
        /// <summary>
        /// 背景图透明度
        /// </summary>
        public double Opacity { get { return _Opacity; } set { _Opacity = value; OnPropertyChanged("Opacity"); } }
        /// <summary>
        /// 应用程序版本
        /// </summary>
        public string AppVersion { get { return _AppVersion; } set { _AppVersion = value; OnPropertyChanged("AppVersion"); } }
        /// <summary>
        /// 联系电话
        /// </summary>
        public string ContextTel { get { return _ContextTel; } set { _ContextTel = value; OnPropertyChanged("ContextTel"); } }
        /// <summary>
        /// 网址
        /// </summary>
        public string Web { get { return _Web; } set { _Web = value; OnPropertyChanged("Web"); } }
        /// <summary>
        /// 地址
        /// </summary>
        public string Address { get { return _Address; } set { _Address = value; OnPropertyChanged("Address"); } }
        /// <summary>
        /// 是否切换显示设备
        /// </summary>
        public bool IsDisplayDeviceType { get { return _IsDisplayDeviceType; } set { _IsDisplayDeviceType = value; OnPropertyChanged("IsDisplayDeviceType"); } }
        /// <summary>
        /// 上次登录时的用户名
        /// </summary>
        public string LastUserName { get { return _userName; } set { _userName = value; OnPropertyChanged("LastUserName"); } }
        /// <summary>
        /// 上次登录时的密码
        /// </summary>
        public string LastPassword { get { return _password; } set { _password = value; OnPropertyChanged("LastPassword"); } }
        /// <summary>
        /// 当前用户
        /// </summary>
        public Data.UserEntity CurrentUser { get { return _currentUserEntity; } set { _currentUserEntity = value; OnPropertyChanged("CurrentUser"); } }
        /// <summary>
        /// FTP账户
        /// </summary>
        public string FtpUserName { get { return _FtpUserName; } set { _FtpUserName = value; OnPropertyChanged("FtpUserName"); } }
        /// <summary>
        /// FTP密码
        /// </summary>
        public string FtpPassword { get { return _FtpPassword; } set { _FtpPassword = value; OnPropertyChanged("FtpPassword"); } }
        /// <summary>
        /// FTP端口
        /// </summary>
        public int FtpServicePort { get { return _FtpServicePort; } set { _FtpServicePort = value; OnPropertyChanged("FtpServicePort"); } }
        /// <summary>
        /// 用户Id 0 为注销用户
        /// </summary>
        public int UserID { get { return _UserID; } set { _UserID = value; OnPropertyChanged("UserID"); } }
        /// <summary>
        /// 数据版本号
        /// </summary>
        public string DataVersion { get { return _dataVersion; } set { _dataVersion = value; OnPropertyChanged("DataVersion"); } }
        /// <summary>
        /// 数据版本似乎否有更新
        /// </summary>
        public bool IsDataUpdate { get { return _isDataUpdate; } set { _isDataUpdate = value; OnPropertyChanged("IsDataUpdate"); } }
        /// <summary>
        /// 是否保存密码
        /// </summary>
        public bool IsSavePassword { get { return _isSavePassword; } set { _isSavePassword = value; OnPropertyChanged("IsSavePassword"); } }
        /// <summary>
        /// 是否自动登录
        /// </summary>
        public bool IsAutoLogin { get { return _isAutoLogin; } set { _isAutoLogin = value; OnPropertyChanged("IsAutoLogin"); } }
        /// <summary>
        /// 摄像头IP 
        /// </summary>
        public string Cam1ip
        {
            // Reads the _videoIP field. The property name differs from the field name.
            get { return _videoIP; }
            // The setter is what raises the "Cam1ip" notification. The loading loop assigns
            // through the property, not the field, so bindings update when rows are read.
            set
            {
                _videoIP = value;
                OnPropertyChanged("Cam1ip");
            }
        }
        /// <summary>
        /// 摄像头端口
        /// </summary>
        public string Camip1port
        {
            // Stays a string, so GetParameterTableAllData copies the row text without int.Parse,
            // and non-numeric text loads without an exception.
            get { return _videoPort; }
            set
            {
                _videoPort = value;
                OnPropertyChanged("Camip1port");
            }
        }
        /// <summary>
        /// 摄像头登录名
        /// </summary>
        public string Cam1username
        {
            // Backed by _videoUserName and saved by UseChange(8) along with the other camera
            // settings.
            get { return _videoUserName; }
            set
            {
                _videoUserName = value;
                OnPropertyChanged("Cam1username");
            }
        }
        /// <summary>
        /// 摄像头密码
        /// </summary>
        public string Cam1userpasswd
        {
            // Backed by _videoPassword. It is stored and loaded as plain text, like the FTP and
            // last-login passwords.
            get { return _videoPassword; }
            set
            {
                _videoPassword = value;
                OnPropertyChanged("Cam1userpasswd");
            }
        }
        /// <summary>
        /// Its row is read during loading, but no UseChange case writes it. It can still be saved
        /// by calling ChangeParameterValue with Parameters.IMEI.
        /// </summary>
        public string IMEI
        {
            get { return _IMEI; }
            set
            {
                _IMEI = value;
                OnPropertyChanged("IMEI");
            }
        }
        /// <summary>
        /// 常用手机被叫号码1
        /// </summary>
        public string Phone1
        {
            // Phone1 to Phone5 are saved together by UseChange(9). A null number is stored as an
            // empty string, so after the next load it comes back as empty, not null.
            get { return _Phone1; }
            set
            {
                _Phone1 = value;
                OnPropertyChanged("Phone1");
            }

        }
        /// <summary>
        /// 常用手机被叫号码2
        /// </summary>
        public string Phone2
        {
            get { return _Phone2; }
            set
            {
                _Phone2 = value;
                OnPropertyChanged("Phone2");
            }

        }
        /// <summary>
        /// 常用手机被叫号码3
        /// </summary>
        public string Phone3
        {
            get { return _Phone3; }
            set
            {
                _Phone3 = value;
                OnPropertyChanged("Phone3");
            }

        }
        /// <summary>
        /// 常用手机被叫号码4
        /// </summary>
        public string Phone4
        {
            get { return _Phone4; }
            set
            {
                _Phone4 = value;
                OnPropertyChanged("Phone4");
            }

        }
        /// <summary>
        /// 常用手机被叫号码5
        /// </summary>
        public string Phone5
        {
            get { return _Phone5; }
            set
            {
                _Phone5 = value;
                OnPropertyChanged("Phone5");
            }

        }

        /// <summary>
        /// 参数数据集 包含以上所有参数
        /// </summary>
        public List<Data.ParameterEntity> ParameterList { get { return _parameterList; } set { _parameterList = value; OnPropertyChanged("ParameterList"); } }


        /// <summary>
        /// Raised synchronously by OnPropertyChanged from every property setter, on whichever
        /// thread makes the assignment.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #region 操作方法

        /// <summary>
        /// 修改数据版本号
        /// </summary>
        public void ChangeDataVersion()
        {
            string dataVersion;
            // The time is read once, so all six parts come from the same instant. It is local
            // time, not UTC.
            DateTime now = DateTime.Now;
            // Each part after the year is left-padded to two digits, so month 3 becomes "03" and
            // hour 9 becomes "09". With a four-digit year the result is always 14 digits, and such
            // strings compare in time order as plain text.
            dataVersion = string.Format("{0}{1}{2}{3}{4}{5}", now.Year, now.Month.ToString().PadLeft(2, '0'), now.Day.ToString().PadLeft(2, '0'), now.Hour.ToString().PadLeft(2, '0'), now.Minute.ToString().PadLeft(2, '0'), now.Second.ToString().PadLeft(2, '0'));
            // Updates the database row and the cached list row first. The typed property is set on
            // the next line because ChangeParameterValue does not touch any property.
            ChangeParameterValue(Parameters.DataVersion, dataVersion);
            DataVersion = dataVersion;
            // Clears the in-memory update flag once the new version has been recorded in the
            // table, the list and the property.
            IsDataUpdate = false;
        }

        /// <summary>
        /// 获取一个参数的值 本质上是从_parameterList 中获取
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public object GetParameterValue(Parameters parameter)
        {
            // The ParaValue of the first row whose name matches, or null when no row matches.
            return (from p in ParameterList where p.ParaName == parameter.ToString() select p.ParaValue).FirstOrDefault();
        }

        /// <summary>
        ///  向数据库进行请求 参数
        /// </summary>
        /// <param name="ParaNameValue"></param>
        /// <returns></returns>
        public object GetParameterValueForDataBase(Parameters ParaNameValue)
        {
            // Asks Data.ParameterTableHelper directly instead of ParameterList. It neither reads
            // nor refreshes the cached rows or the typed properties, so its answer can differ from
            // GetParameterValue if the table changed after loading.
            return Data.ParameterTableHelper.GetParaValue(ParaNameValue.ToString());
        }
        /// <summary>
        /// 更新某个参数的值
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="value"></param>
        public void ChangeParameterValue(Parameters parameter, object value)
        {
            // Null becomes an empty string so the ToString calls below cannot throw. For example,
            // a Phone3 of null is stored as an empty string. Ints and doubles are stored as their
            // ToString text, and booleans as "True" or "False".
            if (value == null) value = string.Empty;
            // The database is written first. The next statement then needs a row with this name in
            // ParameterList, and First throws InvalidOperationException if there is none, after
            // the database update has already run. If names repeat, only the first matching row is
            // changed.
            Data.ParameterTableHelper.UpdateParaValue(parameter.ToString(), value.ToString());
            (from p in ParameterList where p.ParaName == parameter.ToString() select p).First().ParaValue = value.ToString();
        }
        /// <summary>
        /// 从数据库拿取所有系统参数
        /// </summary>
        public void GetParameterTableAllData()
        {
            //从数据库提取所有参数
            ParameterList = Data.ParameterTableHelper.GetParameterValueAll();
            //处理所有参数
            foreach (Data.ParameterEntity entity in ParameterList)
            {
                // Each row is compared with the names in turn, and continue stops at the first
                // branch that matches. A row whose name matches no branch, such as CurrentUser,
                // stays only in ParameterList. If names repeat, the last row wins for the
                // property, while GetParameterValue returns the first.
                if (entity.ParaName == Parameters.NetMode.ToString())
                {
                    // int.Parse throws on null, empty or non-numeric text. The exception leaves
                    // the loop partway through: properties for earlier rows are already set, while
                    // later rows keep their previous values.
                    NetMode = int.Parse(entity.ParaValue);
                    continue;
                }
                if (entity.ParaName == Parameters.IntranetIP.ToString())
                {
                    IntranetIP = entity.ParaValue;
                    continue;
                }
                if (entity.ParaName == Parameters.IntranetPort.ToString())
                {
                    // Same parsing rule as NetMode. Ports saved by UseChange come from
                    // int.ToString, so they parse back without error.
                    IntranetPort = int.Parse(entity.ParaValue);
                    continue;
                }
                if (entity.ParaName == Parameters.OuterNetIP.ToString())
                {
                    OuterNetIP = entity.ParaValue;
                    continue;
                }
                if (entity.ParaName == Parameters.OuterNetPort.ToString())
                {
                    OuterNetPort = int.Parse(entity.ParaValue);
                    continue;
                }
                // Host address, mask and gateway are copied as text without any format check.
                if (entity.ParaName == Parameters.HostIP.ToString())
                {
                    HostIP = entity.ParaValue;
                    continue;
                }
                if (entity.ParaName == Parameters.HostPort.ToString())
                {
                    HostPort = int.Parse(entity.ParaValue);
                    continue;
                }

                if (entity.ParaName == Parameters.HostSubnetMask.ToString())
                {
                    HostSubnetMask = entity.ParaValue;
                    continue;
                }
                if (entity.ParaName == Parameters.HostDefaultGateway.ToString())
                {
                    HostDefaultGateway = entity.ParaValue;
                    continue;
                }
                if (entity.ParaName == Parameters.FrontColor.ToString())
                {
                    FrontColor = entity.ParaValue;
                    continue;
                }
                if (entity.ParaName == Parameters.Opacity.ToString())
                {
                    // double.Parse uses the current culture, as does the double.ToString that
                    // produced the stored text. A value such as 0.5 therefore round-trips only
                    // while the culture's decimal separator stays the same.
                    Opacity =double.Parse(entity.ParaValue);
                    continue;
                }
                if (entity.ParaName == Parameters.SkinImg.ToString())
                {
                    SkinImg = entity.ParaValue;
                    continue;
                }
                if (entity.ParaName == Parameters.AppVersion.ToString())
                {
                    AppVersion = entity.ParaValue;
                    continue;
                }
                if (entity.ParaName == Parameters.ContextTel.ToString())
                {
                    ContextTel = entity.ParaValue;
                    continue;
                }
                if (entity.ParaName == Parameters.Web.ToString())
                {
                    Web = entity.ParaValue;
                    continue;
                }
                if (entity.ParaName == Parameters.Address.ToString())
                {
                    Address = entity.ParaValue;
                    continue;
                }
                if (entity.ParaName == Parameters.IsDisplayDeviceType.ToString())
                {
                    // bool.Parse accepts "True" or "False" in any letter case, which matches what
                    // bool.ToString writes through ChangeParameterValue. Any other text, including
                    // empty, throws.
                    IsDisplayDeviceType = bool.Parse(entity.ParaValue);
                    continue;
                }
                if (entity.ParaName == Parameters.LastUserName.ToString())
                {
                    LastUserName = entity.ParaValue;
                    continue;
                }
                if (entity.ParaName == Parameters.LastPassword.ToString())
                {
                    LastPassword = entity.ParaValue;
                    continue;
                }
                if (entity.ParaName == Parameters.FtpServicePort.ToString())
                {
                    // The FTP port is the one FTP setting that is parsed; the FTP name and
                    // password below are copied as text.
                    FtpServicePort = int.Parse(entity.ParaValue);
                    continue;
                }
                if (entity.ParaName == Parameters.FtpUserName.ToString())
                {
                    FtpUserName = entity.ParaValue;
                    continue;
                }
                if (entity.ParaName == Parameters.FtpPassword.ToString())
                {
                    FtpPassword = entity.ParaValue;
                    continue;
                }
                if (entity.ParaName == Parameters.UserID.ToString())
                {
                    // UserID is the only numeric setting that accepts blank or whitespace text,
                    // loading it as 0. Non-blank text must still parse as an int.
                    if (string.IsNullOrWhiteSpace(entity.ParaValue))
                        UserID = 0;
                    else
                        UserID = int.Parse(entity.ParaValue);
                    continue;
                }
                if (entity.ParaName == Parameters.IsSavePassword.ToString())
                {
                    // Both login flags follow the bool.Parse rule above, so a blank row for either
                    // one throws here.
                    IsSavePassword = bool.Parse(entity.ParaValue);
                    continue;
                }
                if (entity.ParaName == Parameters.IsAutoLogin.ToString())
                {
                    IsAutoLogin = bool.Parse(entity.ParaValue);
                    continue;
                 }
                if (entity.ParaName == Parameters.DataVersion.ToString())
                {
                    // DataVersion is copied as text. IsDataUpdate has no row and is not touched
                    // here.
                    DataVersion = entity.ParaValue;
                    continue;
                }

                // The four camera settings are all strings, so each is assigned without parsing.
                if (entity.ParaName == Parameters.Cam1ip.ToString())
                {
                    Cam1ip = entity.ParaValue;
                    continue;
                }
                if (entity.ParaName == Parameters.Camip1port.ToString())
                {
                    Camip1port = entity.ParaValue;
                    continue;
                }
                if (entity.ParaName == Parameters.Cam1username.ToString())
                {
                    Cam1username = entity.ParaValue;
                    continue;
                }
                if (entity.ParaName == Parameters.Cam1userpasswd.ToString())
                {
                    Cam1userpasswd = entity.ParaValue;
                    continue;
                }
                // IMEI and the phone numbers below are copied as text in the same way.
                if (entity.ParaName == Parameters.IMEI.ToString())
                {
                    IMEI = entity.ParaValue;
                    continue;
                }
                if (entity.ParaName == Parameters.Phone1.ToString())
                {
                    Phone1 = entity.ParaValue;
                    continue;
                }
                if (entity.ParaName == Parameters.Phone2.ToString())
                {
                    Phone2 = entity.ParaValue;
                    continue;
                }
                if (entity.ParaName == Parameters.Phone3.ToString())
                {
                    Phone3 = entity.ParaValue;
                    continue;
                }
                if (entity.ParaName == Parameters.Phone4.ToString())
                {
                    Phone4 = entity.ParaValue;
                    continue;
                }
                if (entity.ParaName == Parameters.Phone5.ToString())
                {
                    Phone5 = entity.ParaValue;
                    continue;
                }
                
            }
        }
        /// <summary>
        /// 存入数据库
        /// </summary>
        public void UseChange(int type)
        {
            // type selects one group of settings to save from the current property values. Any
            // value other than 1 to 9 does nothing. Every call in a case goes through
            // ChangeParameterValue, so each named row must already be in ParameterList.
            switch (type)
            {
                case 1: //网络模式
                    // Saves only the mode itself; the addresses and ports it switches between are
                    // saved by case 2.
                    ChangeParameterValue(Parameters.NetMode, NetMode);
                    break;
                case 2: //网络参数
                    // Saves both address and port pairs together. The ports are stored as their
                    // decimal text.
                    ChangeParameterValue(Parameters.IntranetIP, IntranetIP);
                    ChangeParameterValue(Parameters.IntranetPort, IntranetPort);
                    ChangeParameterValue(Parameters.OuterNetIP, OuterNetIP);
                    ChangeParameterValue(Parameters.OuterNetPort, OuterNetPort);
                    break;
                case 3: //端口参数 
                    // Saves the host address, port, mask and gateway as one group.
                    ChangeParameterValue(Parameters.HostIP, HostIP);
                    ChangeParameterValue(Parameters.HostPort, HostPort);
                    ChangeParameterValue(Parameters.HostSubnetMask, HostSubnetMask);
                    ChangeParameterValue(Parameters.HostDefaultGateway, HostDefaultGateway);
                    break;
                case 4: //界面参数 
                    // Opacity is written using double.ToString in the current culture, which the
                    // loading code parses back with double.Parse.
                    ChangeParameterValue(Parameters.SkinImg, SkinImg);
                    ChangeParameterValue(Parameters.Opacity, Opacity);
                    ChangeParameterValue(Parameters.FrontColor, FrontColor);
                    break;
                case 5: //基础参数
                    // Saves four text settings with no conversion beyond null becoming empty.
                    ChangeParameterValue(Parameters.AppVersion, AppVersion);
                    ChangeParameterValue(Parameters.ContextTel, ContextTel);
                    ChangeParameterValue(Parameters.Web, Web);
                    ChangeParameterValue(Parameters.Address, Address);
                    break;
                case 6: //用户参数
                    // The two flags are stored as "True" or "False", the exact forms bool.Parse
                    // reads back when loading.
                    ChangeParameterValue(Parameters.IsAutoLogin, IsAutoLogin);
                    ChangeParameterValue(Parameters.IsSavePassword, IsSavePassword);
                    ChangeParameterValue(Parameters.LastUserName, LastUserName);
                    break;
                case 7://ftp参数
                    // The FTP port is written as decimal text, and the FTP name and password as
                    // given.
                    ChangeParameterValue(Parameters.FtpServicePort, FtpServicePort);
                    ChangeParameterValue(Parameters.FtpUserName, FtpUserName);
                    ChangeParameterValue(Parameters.FtpPassword, FtpPassword);
                    break;
                case 8:
                    // The camera port is already a string, so it is stored unchanged.
                    ChangeParameterValue(Parameters.Cam1ip, Cam1ip);
                    ChangeParameterValue(Parameters.Camip1port, Camip1port);
                    ChangeParameterValue(Parameters.Cam1username, Cam1username);
                    ChangeParameterValue(Parameters.Cam1userpasswd, Cam1userpasswd);
                    break;
                case 9:
                    // Each number is written in order. If one of these rows is missing from
                    // ParameterList, the numbers before it are already saved when First throws.
                    ChangeParameterValue(Parameters.Phone1,Phone1);
                     ChangeParameterValue(Parameters.Phone2,Phone2);
                      ChangeParameterValue(Parameters.Phone3,Phone3);
                       ChangeParameterValue(Parameters.Phone4,Phone4);
                        ChangeParameterValue(Parameters.Phone5,Phone5);
                      break;

            }
        }
        #endregion
        /// <summary>
        /// The names passed in are string literals, so each must match its property name exactly
        /// for bindings to react.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            // The null-conditional call does nothing when there are no subscribers. A new
            // PropertyChangedEventArgs is created for each notification.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
