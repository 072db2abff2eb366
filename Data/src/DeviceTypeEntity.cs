/*
 * Holds one device type's ID, name, group ID, Index and icon path for data binding. Each setter
 * raises PropertyChanged with the property's name after it stores the new value, including when
 * the value is unchanged.
 */
using System.ComponentModel;

namespace Data
{
    /// <summary>
    /// A device type; DeviceGRPID is the ID of its DeviceTypeGrpEntity.
    /// </summary>
    public class DeviceTypeEntity : INotifyPropertyChanged
    {
        private int _ID;
        private string _DeviceTypeName;
        private int _DeviceGRPID;
        private int _Index;
        private string _ImgIco;

        public int ID
        {
            get { return _ID; }
            set { _ID = value; OnPropertyChanged("ID"); }
        }

        public string DeviceTypeName
        {
            get { return _DeviceTypeName; }
            set { _DeviceTypeName = value; OnPropertyChanged("DeviceTypeName"); }
        }

        /// <summary>
        /// Stored as a plain int; nothing here checks that a group with this ID exists.
        /// </summary>
        public int DeviceGRPID
        {
            get { return _DeviceGRPID; }
            set { _DeviceGRPID = value; OnPropertyChanged("DeviceGRPID"); }
        }

        public int Index
        {
            get { return _Index; }
            set { _Index = value; OnPropertyChanged("Index"); }
        }

        public string ImgIco
        {
            get { return _ImgIco; }
            set { _ImgIco = value; OnPropertyChanged("ImgIco"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // Skips raising when nothing is subscribed, since the event is then null.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
