/*
 * Holds one device's identity, area and type (each as an ID plus a display name), icon paths,
 * address, IR details and last state, together with its command lists and camera settings, for
 * data binding. Every setter stores its value and then raises PropertyChanged with the property's
 * name, and Refresh raises it once for all properties. The two command lists behave differently:
 * CommandList is observable, so adding or removing commands updates views by itself. ListComcmd is
 * a plain List, so views see its changes only when the whole list is replaced through its setter.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Data.Entities;

namespace Data
{
    /// <summary>
    /// One device in an area. CommandList holds its commands, ListComcmd its combined
    /// commands and Video its camera settings; State is the last value the host reported.
    /// </summary>
    public class DeviceEntity : INotifyPropertyChanged
    {
        private int _ID;
        private string _DeviceName;
        private int _AreaID;
        private string _AreaName;
        private int _DeviceTypeID;
        private string _DeviceTypeName;
        private int _Index;
        private bool _Enabled;
        private string _ImgIco;
        private string _ImgIcoState;
        private string _Addr;
        /// <summary>
        /// Nullable, so a device can carry no IR ID; the setter stores and reports null like any
        /// other value.
        /// </summary>
        private int? _IrdaID;
        private string _IrdaModule;
        /// <summary>
        /// Stored as text and, like the other setters, neither validated nor compared with the old
        /// value.
        /// </summary>
        private string _State;

        public int ID
        {
            get { return _ID; }
            set { _ID = value; OnPropertyChanged("ID"); }
        }

        public string DeviceName
        {
            get { return _DeviceName; }
            set { _DeviceName = value; OnPropertyChanged("DeviceName"); }
        }

        public int AreaID
        {
            get { return _AreaID; }
            set { _AreaID = value; OnPropertyChanged("AreaID"); }
        }

        public string AreaName
        {
            get { return _AreaName; }
            set { _AreaName = value; OnPropertyChanged("AreaName"); }
        }

        public int DeviceTypeID
        {
            get { return _DeviceTypeID; }
            set { _DeviceTypeID = value; OnPropertyChanged("DeviceTypeID"); }
        }

        public string DeviceTypeName
        {
            get { return _DeviceTypeName; }
            set { _DeviceTypeName = value; OnPropertyChanged("DeviceTypeName"); }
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

        public string ImgIcoState
        {
            get { return _ImgIcoState; }
            set { _ImgIcoState = value; OnPropertyChanged("ImgIcoState"); }
        }

        public string Addr
        {
            get { return _Addr; }
            set { _Addr = value; OnPropertyChanged("Addr"); }
        }

        public int? IrdaID
        {
            get { return _IrdaID; }
            set { _IrdaID = value; OnPropertyChanged("IrdaID"); }
        }

        public string IrdaModule
        {
            get { return _IrdaModule; }
            set { _IrdaModule = value; OnPropertyChanged("IrdaModule"); }
        }

        public string State
        {
            get { return _State; }
            set { _State = value; OnPropertyChanged("State"); }
        }

        /// <summary>
        /// Starts as an empty collection, so CommandList is not null until a caller assigns null
        /// through the setter.
        /// </summary>
        private ObservableCollection<CommandEntity> _CommandList = new ObservableCollection<CommandEntity>();

        public ObservableCollection<CommandEntity> CommandList
        {
            get { return _CommandList; }
            // Replacing the collection raises PropertyChanged so views rebind to the new instance;
            // the collection's own CollectionChanged covers later adds and removes.
            set { _CommandList = value; OnPropertyChanged("CommandList"); }
        }

        private List<ComcmdEntity> _ListComcmd = new List<ComcmdEntity>();

        public List<ComcmdEntity> ListComcmd
        {
            get { return _ListComcmd; }
            // Adding to or removing from this List raises no event; only assigning a new list here
            // notifies views.
            set { _ListComcmd = value; OnPropertyChanged("ListComcmd"); }
        }

        private IPVideoMonitorSettingClass _Video;

        /// <summary>
        /// Camera settings, loaded by DataManager.GetVedio; null until the camera window opens.
        /// </summary>
        public IPVideoMonitorSettingClass Video
        {
            get { return _Video; }
            set { _Video = value; OnPropertyChanged("Video"); }
        }

        /// <summary>
        /// Tells bound views that every property may have changed, after an edit is saved.
        /// </summary>
        public void Refresh()
        {
            // An empty property name in PropertyChangedEventArgs means all properties, so this one
            // event stands in for a notification per property.
            OnPropertyChanged(string.Empty);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
