/*
 * Holds one user as a bindable record: each setter stores its value and raises PropertyChanged
 * under the property's name. It carries two numbers, ID and UserID, and a type code next to a
 * separate IsAdmin flag.
 */
using System.ComponentModel;

namespace Data
{
    /// <summary>
    /// A user of the program; UserType 1 is an administrator, GRPID the user's group.
    /// </summary>
    public class UserEntity : INotifyPropertyChanged
    {
        private int _ID;
        private int _UserID;
        private string _UserName;
        private string _Password;
        private int _UserType;
        private int _GRPID;
        /// <summary>
        /// IsAdmin is its own field: setting UserType to 1 does not set it, and clearing it does
        /// not change UserType, so the code filling the record must keep the two in step.
        /// </summary>
        private bool _IsAdmin;

        public int ID
        {
            get { return _ID; }
            set { _ID = value; OnPropertyChanged("ID"); }
        }

        public int UserID
        {
            get { return _UserID; }
            set { _UserID = value; OnPropertyChanged("UserID"); }
        }

        public string UserName
        {
            get { return _UserName; }
            set { _UserName = value; OnPropertyChanged("UserName"); }
        }

        /// <summary>
        /// Password is stored exactly as given; nothing here hashes or checks it.
        /// </summary>
        public string Password
        {
            get { return _Password; }
            set { _Password = value; OnPropertyChanged("Password"); }
        }

        public int UserType
        {
            get { return _UserType; }
            set { _UserType = value; OnPropertyChanged("UserType"); }
        }

        public int GRPID
        {
            get { return _GRPID; }
            set { _GRPID = value; OnPropertyChanged("GRPID"); }
        }

        public bool IsAdmin
        {
            get { return _IsAdmin; }
            set { _IsAdmin = value; OnPropertyChanged("IsAdmin"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
