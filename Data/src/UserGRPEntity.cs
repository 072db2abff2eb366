/*
 * Holds one user group record (ID, group ID, name and description). Each setter stores its value
 * and raises PropertyChanged with that property's name, so bound views refresh field by field.
 */
using System;
using System.ComponentModel;
namespace Data
{
    public class UserGRPEntity : INotifyPropertyChanged
    {
        private int _id;
        private int _GRPID;
        private string _Name;
        private string _Descript;

        public int ID
        {

            set
            {
                this._id = value;
                this.OnPropertyChanged("ID");
            }
            get { return this._id; }
        }

        public int GRPID
        {

            set
            {
                this._GRPID = value;
                this.OnPropertyChanged("GRPID");
            }
            get { return this._GRPID; }
        }


        public string Name
        {

            set
            {
                this._Name = value;
                this.OnPropertyChanged("Name");
            }
            get { return this._Name; }
        }


        public string Descript
        {
            set
            {
                this._Descript = value;
                this.OnPropertyChanged("Descript");
            }
            get { return this._Descript; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event only when at least one handler is attached; with none, setters simply
        /// store the value and nothing is notified.
        /// </summary>
        private void OnPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
