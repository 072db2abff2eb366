/*
 * Holds one library entry as a bindable object, with an id, an ordering index, a type id, full and
 * short names, and an enabled flag. Each setter stores its value and then raises PropertyChanged
 * with its own property name.
 */
using System;
using System.ComponentModel;

namespace Data
{
    public class IrdaLibEntity : System.ComponentModel.INotifyPropertyChanged
    {
        private Int32 _id;

        public Int32 Id
        {
            get { return _id; }
            set { _id = value; OnPropertyChanged("Id"); }
        }

        private Int32 _index;

        public Int32 Index
        {
            get { return _index; }
            set { _index = value; OnPropertyChanged("Index"); }
        }

        private Int32 _typeId;

        public Int32 TypeId
        {
            get { return _typeId; }
            set { _typeId = value; OnPropertyChanged("TypeId"); }
        }

        private String _name;

        public String Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged("Name"); }
        }

        private String _nameShort;

        public String NameShort
        {
            get { return _nameShort; }
            set { _nameShort = value; OnPropertyChanged("NameShort"); }
        }

        /// <summary>
        /// Enabled is an Int32, not a bool, so bindings and callers compare numbers; nothing here
        /// limits it to particular values.
        /// </summary>
        private Int32 _enabled;

        public Int32 Enabled
        {
            get { return _enabled; }
            set { _enabled = value; OnPropertyChanged("Enabled"); }
        }

        #region INotifyPropertyChanged 成员

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event only when a handler is attached; every setter calls this even when the
        /// value is unchanged.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
