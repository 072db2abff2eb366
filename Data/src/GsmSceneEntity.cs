/*
 * Holds one GSM scene entry's ID, name, the name of the scene it runs, Index and Enabled flag for
 * data binding. Each setter stores its value and then raises PropertyChanged with the property's
 * name.
 */
using System.ComponentModel;

namespace Data
{
    /// <summary>
    /// A scene started by GSM (phone); SceneName is the name of the scene it runs.
    /// </summary>
    public class GsmSceneEntity : INotifyPropertyChanged
    {
        private int _ID;
        private string _Name;
        private string _SceneName;
        private int _Index;
        private bool _Enabled;

        public int ID
        {
            get { return _ID; }
            set { _ID = value; OnPropertyChanged("ID"); }
        }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; OnPropertyChanged("Name"); }
        }

        public string SceneName
        {
            get { return _SceneName; }
            // The scene is referred to by name, not by an ID, and nothing here checks that such a
            // scene exists.
            set { _SceneName = value; OnPropertyChanged("SceneName"); }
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

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // Skips raising the event when there are no subscribers.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
