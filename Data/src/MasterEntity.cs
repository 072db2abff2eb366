/*
 * Holds two bindable records. MasterEntity stores network addressing values as strings plus a port
 * number, and HostEntity stores a host's name, identifiers, version, IP and communication type.
 * Both raise PropertyChanged from most setters, but ID in both classes and SlaveId in HostEntity
 * are plain properties whose changes are never announced.
 */
using System.ComponentModel;

namespace Data
{
    /// <summary>
    /// 固件模块实体类
    /// </summary>
    public class MasterEntity : System.ComponentModel.INotifyPropertyChanged
    {
        private int _ID;

        public int ID
        {
            get { return _ID; }
            // ID raises no notification, so a view bound to it keeps showing the value it read at
            // binding time until it re-reads.
            set { _ID = value; }
        }

        private string _IMEI;

        public string IMEI
        {
            get { return _IMEI; }
            set { _IMEI = value; OnPropertyChanged("IMEI"); }
        }

        private string _IntranetIP;

        public string IntranetIP
        {
            get { return _IntranetIP; }
            // Addresses are stored as free text; nothing here checks their format.
            set { _IntranetIP = value; OnPropertyChanged("IntranetIP"); }
        }

        private string _IPSubnet;

        public string IPSubnet
        {
            get { return _IPSubnet; }
            set { _IPSubnet = value; OnPropertyChanged("IPSubnet"); }
        }

        private string _DefaultIPGateway;

        public string DefaultIPGateway
        {
            get { return _DefaultIPGateway; }
            set { _DefaultIPGateway = value; OnPropertyChanged("DefaultIPGateway"); }
        }

        private string _DNS;

        public string DNS
        {
            get { return _DNS; }
            set { _DNS = value; OnPropertyChanged("DNS"); }
        }

        private int _IntranetPort;

        /// <summary>
        /// IntranetPort accepts any int, including values outside the 0 to 65535 port range.
        /// </summary>
        public int IntranetPort
        {
            get { return _IntranetPort; }
            set { _IntranetPort = value; OnPropertyChanged("IntranetPort"); }
        }

        #region INotifyPropertyChanged 成员

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }

    /// <summary>
    /// 主机动态变化时，需要加载的值
    /// </summary>
    public class HostEntity : System.ComponentModel.INotifyPropertyChanged
    {
        private int _ID;
        /// <summary>
        /// SlaveId is a string and, like ID, is set without raising PropertyChanged.
        /// </summary>
        private string _slaveId;

        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }
        public string SlaveId
        {
            get { return _slaveId; }
            set { _slaveId = value; }
        }
        
        private string _Name;

        public string Name
        {
            get { return _Name; }
            set { _Name = value; OnPropertyChanged("Name"); }
        }

        private string _devID;

        public string devID
        {
            get { return _devID; }
            // The string passed here is devID, matching the lower-case property name; a binding
            // path must use the same spelling.
            set { _devID = value; OnPropertyChanged("devID"); }
        }

        private string _ProVersion;

        public string ProVersion
        {
            get { return _ProVersion; }
            set { _ProVersion = value; OnPropertyChanged("ProVersion"); }
        }

        private string _IP;

        public string IP
        {
            get { return _IP; }
            set { _IP = value; OnPropertyChanged("IP"); }
        }

        private int _communicateType;

        public int communicateType
        {
            get { return _communicateType; }
            // communicateType is an int with no range check; any value is stored and announced.
            set { _communicateType = value; OnPropertyChanged("communicateType"); }
        }
        
        #region INotifyPropertyChanged 成员

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Shared by every notifying setter in HostEntity; it does nothing when no handler is
        /// attached.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
