/*
 * Holds one detector's ID, name, Index, Enabled flag and icon path for data binding. Each setter
 * stores its value first and then raises PropertyChanged with that property's name, so a handler
 * reading the property already sees the new value.
 */
using System.ComponentModel;

namespace Data
{
    /// <summary>
    /// A security detector.
    /// </summary>
    public class DetectorEntity : INotifyPropertyChanged
    {
        private int _ID;
        private string _Name;
        private int _Index;
        private bool _Enabled;
        private string _ImgIco;

        public int ID
        {
            get { return _ID; }
            // No equality check is made, so assigning the same ID again still notifies listeners.
            set { _ID = value; OnPropertyChanged("ID"); }
        }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; OnPropertyChanged("Name"); }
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

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null, and this check skips raising it.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
