/*
 * Holds an IP camera's name, address, port, login and UID as one table row. The TableRow base
 * supplies INDEX and the loading, saving and deleting, and each setter here calls the base's
 * OnPropertyChanged after storing its value.
 */
namespace Data.Entities
{
    /// <summary>
    /// An IP camera's address and login. DeviceID is the camera device it belongs to, 0 for one
    /// added in the video monitor settings. A row of IPVideoMonitor.
    /// </summary>
    public class IPVideoMonitorSettingClass : TableRow<IPVideoMonitorSettingClass>
    {
        /// <summary>
        /// Gives the base the table name and the columns SaveRow writes. INDEX is left out because
        /// SaveRow passes it to DataManager.Save separately as the key column. A new property needs
        /// its column added here to be saved.
        /// </summary>
        public IPVideoMonitorSettingClass()
            : base("IPVideoMonitor", "DeviceID", "NAME", "IP", "PORT", "USERNAME", "PASSWORD", "UID")
        {
        }

        private int _DeviceID;
        private string _NAME;
        private string _IP;
        private int _PORT;
        private string _USERNAME;
        private string _PASSWORD;
        private string _UID;

        public int DeviceID
        {
            get { return _DeviceID; }
            set { _DeviceID = value; OnPropertyChanged("DeviceID"); }
        }

        public string NAME
        {
            get { return _NAME; }
            set { _NAME = value; OnPropertyChanged("NAME"); }
        }

        public string IP
        {
            get { return _IP; }
            set { _IP = value; OnPropertyChanged("IP"); }
        }

        /// <summary>
        /// Kept as an int; no port range is checked here.
        /// </summary>
        public int PORT
        {
            get { return _PORT; }
            set { _PORT = value; OnPropertyChanged("PORT"); }
        }

        public string USERNAME
        {
            get { return _USERNAME; }
            set { _USERNAME = value; OnPropertyChanged("USERNAME"); }
        }

        public string PASSWORD
        {
            get { return _PASSWORD; }
            set { _PASSWORD = value; OnPropertyChanged("PASSWORD"); }
        }

        public string UID
        {
            get { return _UID; }
            set { _UID = value; OnPropertyChanged("UID"); }
        }
    }
}
