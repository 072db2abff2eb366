/*
 * Holds one step of a scene as a bindable record, tying a scene to one device and command, with
 * the value to send, a delay and a position. Each setter stores its value and raises
 * PropertyChanged under the property's own name, so views bound to a scene's command list refresh
 * cell by cell.
 */
using System.ComponentModel;

namespace Data
{
    /// <summary>
    /// One device command step of a scene; CMDValue is the value sent to the device after
    /// SceneCommandDelay.
    /// </summary>
    public class SceneCommandEntity : INotifyPropertyChanged
    {
        private int _SceneCommandID;
        private int _SceneID;
        private int _AreaID;
        private int _DeviceID;
        private int _CommandID;
        /// <summary>
        /// CMDValue is the only 64-bit number of the class; copying it into an int field or column
        /// narrows it.
        /// </summary>
        private long _CMDValue;
        private int _SceneCommandDelay;
        private int _Index;
        private bool _Enabled;
        private string _Description;

        public int SceneCommandID
        {
            get { return _SceneCommandID; }
            set { _SceneCommandID = value; OnPropertyChanged("SceneCommandID"); }
        }

        public int SceneID
        {
            get { return _SceneID; }
            set { _SceneID = value; OnPropertyChanged("SceneID"); }
        }

        public int AreaID
        {
            get { return _AreaID; }
            set { _AreaID = value; OnPropertyChanged("AreaID"); }
        }

        public int DeviceID
        {
            get { return _DeviceID; }
            set { _DeviceID = value; OnPropertyChanged("DeviceID"); }
        }

        public int CommandID
        {
            get { return _CommandID; }
            set { _CommandID = value; OnPropertyChanged("CommandID"); }
        }

        public long CMDValue
        {
            get { return _CMDValue; }
            set { _CMDValue = value; OnPropertyChanged("CMDValue"); }
        }

        public int SceneCommandDelay
        {
            get { return _SceneCommandDelay; }
            set { _SceneCommandDelay = value; OnPropertyChanged("SceneCommandDelay"); }
        }

        /// <summary>
        /// Index is only stored; nothing here sorts a scene's commands by it or keeps it unique, so
        /// the order is whatever the code filling the list gives.
        /// </summary>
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

        public string Description
        {
            get { return _Description; }
            set { _Description = value; OnPropertyChanged("Description"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The string given must equal the property name; a renamed property whose string is left
        /// behind stops updating its bindings without any error.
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
