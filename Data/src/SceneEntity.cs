/*
 * Holds a scene as a bindable record that also owns three step lists: device commands, music
 * actions and security steps. Scalar setters store their value and raise PropertyChanged by name.
 * Each list starts empty rather than null, so callers can add to it at once. Adding or removing
 * steps raises CollectionChanged on the list itself, while replacing a whole list raises
 * PropertyChanged on the scene.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Data
{
    /// <summary>
    /// A scene: the device commands, security arm/disarm steps and music actions run together.
    /// </summary>
    public class SceneEntity : INotifyPropertyChanged
    {
        private int _SceneID;
        private string _SceneName;
        private int _AreaID;
        private string _AreaName;
        private int _Index;
        private bool _Enabled;
        private string _ImgIco;
        private bool _IsSecvice;

        public int SceneID
        {
            get { return _SceneID; }
            set { _SceneID = value; OnPropertyChanged("SceneID"); }
        }

        public string SceneName
        {
            get { return _SceneName; }
            // SceneDisplayName has no field of its own, so this setter also announces it; without
            // the second call a view bound to SceneDisplayName would keep showing the old name.
            set { _SceneName = value; OnPropertyChanged("SceneName"); OnPropertyChanged("SceneDisplayName"); }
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

        public bool IsSecvice
        {
            get { return _IsSecvice; }
            set { _IsSecvice = value; OnPropertyChanged("IsSecvice"); }
        }

        /// <summary>
        /// The name lists show; the same value as SceneName (stored in both Scene columns).
        /// </summary>
        public string SceneDisplayName
        {
            get { return SceneName; }
            // Writing here goes through SceneName, so both notifications fire: setting "Night"
            // makes SceneName and SceneDisplayName both read "Night".
            set { SceneName = value; }
        }

        private ObservableCollection<SceneCommandEntity> _SceneCommandList = new ObservableCollection<SceneCommandEntity>();

        public ObservableCollection<SceneCommandEntity> SceneCommandList
        {
            get { return _SceneCommandList; }
            // Replacing the list raises PropertyChanged, so bound views switch to the new
            // collection; handlers attached to the old collection's CollectionChanged stay on the
            // old one.
            set { _SceneCommandList = value; OnPropertyChanged("SceneCommandList"); }
        }

        private ObservableCollection<SceneMusicEntity> _SceneMusicList = new ObservableCollection<SceneMusicEntity>();

        public ObservableCollection<SceneMusicEntity> SceneMusicList
        {
            get { return _SceneMusicList; }
            set { _SceneMusicList = value; OnPropertyChanged("SceneMusicList"); }
        }

        private ObservableCollection<SceneSecurityEntity> _SceneSecurityList = new ObservableCollection<SceneSecurityEntity>();

        public ObservableCollection<SceneSecurityEntity> SceneSecurityList
        {
            get { return _SceneSecurityList; }
            set { _SceneSecurityList = value; OnPropertyChanged("SceneSecurityList"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Shared by all setters; with no subscriber nothing is raised.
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
