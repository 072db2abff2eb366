/*
 * Describes one command as a bindable object, with display and alias names, an icon string, an
 * order index and the list of detail entries that make up its sequence. Scalar setters raise
 * PropertyChanged with their own name on every assignment, while the list property raises nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Data
{
    public class ComcmdEntity : System.ComponentModel.INotifyPropertyChanged
    {
        private Int32 _id;

        public Int32 ID
        {
            get { return _id; }
            set { _id = value; OnPropertyChanged("ID"); }
        }
        private Int32 _DevID;

        public Int32 DevID
        {
            get { return _DevID; }
            set { _DevID = value; OnPropertyChanged("DevID"); }
        }

        private String _DispName;

        public String DispName
        {
            get { return _DispName; }
            set { _DispName = value; OnPropertyChanged("DispName"); }
        }

        private string _aliasName;

        public string aliasName
        {
            get { return _aliasName; }
            set { _aliasName = value; OnPropertyChanged("aliasName"); }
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

        /// <summary>
        /// The backing field is lower-camel while the property is ImgIco; bindings listen for the
        /// property name, which is the string passed to OnPropertyChanged.
        /// </summary>
        private string imgIco;

        public string ImgIco
        {
            get { return imgIco; }
            set { imgIco = value; OnPropertyChanged("ImgIco"); }
        }

        /// <summary>
        /// Starts as an empty list, so a new entity can be enumerated or appended to without a null
        /// check.
        /// </summary>
        private List<ComcmdDetailEntity> _ListComcmdDetail = new List<ComcmdDetailEntity>();

        /// <summary>
        /// 副命令序列
        /// </summary>
        public List<ComcmdDetailEntity> ListComcmdDetail
        {
            get { return _ListComcmdDetail; }
            // Replacing the list raises no PropertyChanged, and because it is a plain List, adding
            // or removing items is not announced either; bound views see such changes only when
            // they re-read the property.
            set { _ListComcmdDetail = value; }
        }


        #region INotifyPropertyChanged 成员

        public event PropertyChangedEventHandler PropertyChanged;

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
