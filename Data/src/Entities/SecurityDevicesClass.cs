/*
 * Holds one detector's settings as a row of its table: its name, alarm area, security type, IR
 * code, linkage flag and the command or scene it triggers. Loading, saving, deleting and the INDEX
 * key come from the TableRow base, which saves the columns named in the constructor.
 */
namespace Data.Entities
{
    /// <summary>
    /// A security device (detector) of alarm area AreaType (1 to 3) and what it sets off: a device
    /// command (CmdType 1) or a scene (CmdType 2), whose ID is CommandID. A row of SecurityDevices.
    /// </summary>
    public class SecurityDevicesClass : TableRow<SecurityDevicesClass>
    {
        /// <summary>
        /// INDEX is not listed because the base passes it to DataManager.Save as the key; each
        /// listed name matches a property below.
        /// </summary>
        public SecurityDevicesClass()
            : base("SecurityDevices", "NAME", "AreaType", "SecurityType", "IRCode", "IsLinkage", "CmdType", "CommandID")
        {
        }

        /// <summary>
        /// Starts as an empty string, so NAME is not null on a new row, unlike IRCode, which starts
        /// null.
        /// </summary>
        private string _NAME = string.Empty;
        private int _AreaType;
        private int _SecurityType;
        private string _IRCode;
        private bool _IsLinkage;
        private int _CmdType;
        private int _CommandID;

        public string NAME
        {
            get { return _NAME; }
            set { _NAME = value; OnPropertyChanged("NAME"); }
        }

        public int AreaType
        {
            get { return _AreaType; }
            set { _AreaType = value; OnPropertyChanged("AreaType"); }
        }

        public int SecurityType
        {
            get { return _SecurityType; }
            set { _SecurityType = value; OnPropertyChanged("SecurityType"); }
        }

        public string IRCode
        {
            get { return _IRCode; }
            set { _IRCode = value; OnPropertyChanged("IRCode"); }
        }

        public bool IsLinkage
        {
            get { return _IsLinkage; }
            set { _IsLinkage = value; OnPropertyChanged("IsLinkage"); }
        }

        public int CmdType
        {
            get { return _CmdType; }
            set { _CmdType = value; OnPropertyChanged("CmdType"); }
        }

        public int CommandID
        {
            get { return _CommandID; }
            set { _CommandID = value; OnPropertyChanged("CommandID"); }
        }
    }
}
