/*
 * Holds one area for data binding: every setter stores its value and then raises PropertyChanged
 * under the property's name, so bound views refresh even when the value is unchanged. Children and
 * DeviceList start as empty collections, so IsChecked's cascade and DataManager's device loading
 * can add to them without a null check. A setter can still replace either collection, including
 * with null.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Data
{
    /// <summary>
    /// One area (room) of the home. ParentAreaID 0 marks a top-level area; Children and DeviceList
    /// feed the area trees and device pickers.
    /// </summary>
    public class AreaEntity : INotifyPropertyChanged
    {
        private int _AreaID;
        private string _AreaName;
        private int _ParentAreaID;
        private int _Index;
        private string _ImgIco;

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

        public int ParentAreaID
        {
            get { return _ParentAreaID; }
            set { _ParentAreaID = value; OnPropertyChanged("ParentAreaID"); }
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

        private bool _IsChecked;

        /// <summary>
        /// Checking or clearing an area does the same to its Children, unless
        /// NotToChangeChildsCheckStatus is set while a child's change updates its parent.
        /// </summary>
        public bool IsChecked
        {
            get { return _IsChecked; }
            set
            {
                // The cascade is recursive, because each child's own setter repeats it: checking a
                // top area with child B and grandchild C sets B and C as well.
                _IsChecked = value;
                OnPropertyChanged("IsChecked");
                if (!NotToChangeChildsCheckStatus && Children != null)
                    foreach (AreaEntity child in Children)
                        child.IsChecked = value;
            }
        }

        /// <summary>
        /// Only read in this class, so whoever sets it has to clear it again, or later checks of
        /// this area stop reaching its children.
        /// </summary>
        public bool NotToChangeChildsCheckStatus { get; set; }

        private ObservableCollection<AreaEntity> _Children = new ObservableCollection<AreaEntity>();

        public ObservableCollection<AreaEntity> Children
        {
            get { return _Children; }
            set { _Children = value; OnPropertyChanged("Children"); }
        }

        /// <summary>
        /// DataManager.GetAreaAndDeviceList fills this with the devices whose AreaID equals this
        /// area's AreaID.
        /// </summary>
        private ObservableCollection<DeviceEntity> _DeviceList = new ObservableCollection<DeviceEntity>();

        public ObservableCollection<DeviceEntity> DeviceList
        {
            get { return _DeviceList; }
            set { _DeviceList = value; OnPropertyChanged("DeviceList"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// PropertyChanged is null while nothing listens, and the check keeps an unbound entity
        /// from throwing.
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
