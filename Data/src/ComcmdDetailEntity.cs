/*
 * Holds one entry of a command's detail sequence as a bindable object. Each setter stores its
 * value and then raises PropertyChanged with the property's own name, so any bound view refreshes
 * that field. No setter compares the old and new values, so assigning an unchanged value still
 * raises the event.
 */
using System;
using System.ComponentModel;

namespace Data
{
    public class ComcmdDetailEntity : System.ComponentModel.INotifyPropertyChanged
    {
        private Int32 _id;

        /// <summary>
        /// Every setter passes a literal property name, so renaming a property without changing its
        /// string leaves bindings listening for a name that is never raised.
        /// </summary>
        public Int32 ID
        {
            get { return _id; }
            set { _id = value; OnPropertyChanged("ID"); }
        }

        private Int32 _ComCmdID;

        public Int32 ComCmdID
        {
            get { return _ComCmdID; }
            set { _ComCmdID = value; OnPropertyChanged("ComCmdID"); }
        }

        private Int32 _CommandTypeID;

        public Int32 CommandTypeID
        {
            get { return _CommandTypeID; }
            set { _CommandTypeID = value; OnPropertyChanged("CommandTypeID"); }
        }

        private string _CommandTypeDisplayName;
        public string CommandTypeDisplayName
        {
            get { return _CommandTypeDisplayName; }
            set
            {
                _CommandTypeDisplayName = value;
                OnPropertyChanged("CommandTypeDisplayName");
            }
        }


        private Int32 _DevID;

        public Int32 DevID
        {
            get { return _DevID; }
            set { _DevID = value; OnPropertyChanged("DevID"); }
        }

        /// <summary>
        /// Delay and Index are plain integers with no range check; any Int32, including negatives,
        /// is stored and announced.
        /// </summary>
        private Int32 _Delay;

        public Int32 Delay
        {
            get { return _Delay; }
            set { _Delay = value; OnPropertyChanged("Delay"); }
        }

        private Int32 _Index;

        public Int32 Index
        {
            get { return _Index; }
            set { _Index = value; OnPropertyChanged("Index"); }
        }

        private string _Description;

        public string Description
        {
            get { return _Description; }
            set { _Description = value; OnPropertyChanged("Description"); }
        }
        

        #region INotifyPropertyChanged 成员

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Checks for subscribers first, because invoking the event with no handlers attached would
        /// throw a NullReferenceException.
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
