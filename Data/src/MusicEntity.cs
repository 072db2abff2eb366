/*
 * Holds one song as a bindable record: each setter stores its value, then raises PropertyChanged
 * with the property's name, so a bound list refreshes that row.
 */
using System.ComponentModel;

namespace Data
{
    /// <summary>
    /// One song of the host's music list.
    /// </summary>
    public class MusicEntity : INotifyPropertyChanged
    {
        private int _ID;
        private string _Name;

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

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing while no handler is attached; the name passed must match the property
        /// exactly or a binding never sees the change.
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
