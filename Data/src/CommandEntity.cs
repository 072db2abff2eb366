/*
 * Holds one command for data binding: each setter stores its value and raises PropertyChanged
 * under its own name. ID, CommandDisplayName and CommandTypeValue also raise their alias's name,
 * so a view bound to either name refreshes. The aliases keep no state of their own and read and
 * write through those three properties, so a write under either name lands in the same field.
 */
using System.ComponentModel;

namespace Data
{
    /// <summary>
    /// One command of a device type; CommandTypeValue is the value sent to the device. DeviceID is
    /// 0 on the type's own commands and the device's ID on the commands a device owns.
    /// </summary>
    public class CommandEntity : INotifyPropertyChanged
    {
        private int _ID;
        private int _DeviceTypeID;
        /// <summary>
        /// SaveDeviceCommands reinserts a command under its old ID only when ID is above 0 and
        /// DeviceID already equals the device's ID. Otherwise the command gets a new ID, and
        /// DeviceID is overwritten with the device's ID.
        /// </summary>
        private int _DeviceID;
        private string _DeviceTypeName;
        private string _DeviceName;
        private string _CommandName;
        private string _CommandDisplayName;
        /// <summary>
        /// Kept as text, although GenerateDeviceCommandString parses it with int.Parse, so a
        /// non-numeric value throws there. For infrared commands GetCommandValueForIR picks the
        /// smallest unused number: values "1", "2" and "4" give "3".
        /// </summary>
        private string _CommandTypeValue;
        private int _Index;
        private bool _Enabled;
        private string _ImgIco;

        public int ID
        {
            get { return _ID; }
            set { _ID = value; OnPropertyChanged("ID"); OnPropertyChanged("CommandTypeID"); }
        }

        public int DeviceTypeID
        {
            get { return _DeviceTypeID; }
            set { _DeviceTypeID = value; OnPropertyChanged("DeviceTypeID"); }
        }

        public int DeviceID
        {
            get { return _DeviceID; }
            set { _DeviceID = value; OnPropertyChanged("DeviceID"); }
        }

        public string DeviceTypeName
        {
            get { return _DeviceTypeName; }
            set { _DeviceTypeName = value; OnPropertyChanged("DeviceTypeName"); }
        }

        public string DeviceName
        {
            get { return _DeviceName; }
            set { _DeviceName = value; OnPropertyChanged("DeviceName"); }
        }

        public string CommandName
        {
            get { return _CommandName; }
            set { _CommandName = value; OnPropertyChanged("CommandName"); }
        }

        public string CommandDisplayName
        {
            get { return _CommandDisplayName; }
            set { _CommandDisplayName = value; OnPropertyChanged("CommandDisplayName"); OnPropertyChanged("CommandTypeDisplayName"); }
        }

        public string CommandTypeValue
        {
            get { return _CommandTypeValue; }
            set { _CommandTypeValue = value; OnPropertyChanged("CommandTypeValue"); OnPropertyChanged("CommandValue"); }
        }

        public int Index
        {
            get { return _Index; }
            set { _Index = value; OnPropertyChanged("Index"); }
        }

        public bool Enabled
        {
            get { return _Enabled; }
            set { _Enabled = value; OnPropertyChanged("Enabled"); }
        }

        public string ImgIco
        {
            get { return _ImgIco; }
            set { _ImgIco = value; OnPropertyChanged("ImgIco"); }
        }

        // The screens also name the command's ID, display name and value as below: each is the
        // same value under a second name.
        public int CommandTypeID
        {
            get { return ID; }
            // Writing the alias runs ID's setter, so both the ID and CommandTypeID notifications
            // fire.
            set { ID = value; }
        }

        public string CommandTypeDisplayName
        {
            get { return CommandDisplayName; }
            set { CommandDisplayName = value; }
        }

        public string CommandValue
        {
            get { return CommandTypeValue; }
            set { CommandTypeValue = value; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Null while no listener is attached, hence the check.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
