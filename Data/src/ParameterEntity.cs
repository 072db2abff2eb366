/*
 * Holds one settings row as a bindable record: every setter stores the new value and raises
 * PropertyChanged with its own property name, even when the value did not change, so a bound grid
 * or form refreshes that cell.
 */
using System.ComponentModel;

namespace Data
{
    /// <summary>
    /// One row of the Parameters table: a named setting and its text value.
    /// </summary>
    public class ParameterEntity : INotifyPropertyChanged
    {
        private int _ID;
        /// <summary>
        /// ParaName and ParaValue are plain strings; nothing here parses ParaValue or looks at
        /// Enabled, so code reading a setting does that itself.
        /// </summary>
        private string _ParaName;
        private string _ParaValue;
        private bool _Enabled;
        private string _Description;

        public int ID
        {
            get { return _ID; }
            set { _ID = value; OnPropertyChanged("ID"); }
        }

        public string ParaName
        {
            get { return _ParaName; }
            set { _ParaName = value; OnPropertyChanged("ParaName"); }
        }

        public string ParaValue
        {
            get { return _ParaValue; }
            set { _ParaValue = value; OnPropertyChanged("ParaValue"); }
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
        /// With no subscriber the event field is null and the call is skipped.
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
