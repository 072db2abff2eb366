/*
 * Holds one scene's music setting as bindable properties. Every setter stores its value and then
 * raises PropertyChanged with the property's own name, so bound views refresh one field at a time.
 * The numeric codes Mode and MusicCMD sit next to the separate text fields Mode_Text and
 * MusicCMD_Text, which are set independently. Nothing in this class keeps a code and its text in
 * step. SceneID and Area are plain integers with no lookup or range check.
 */
using System;
using System.ComponentModel;
namespace Data
{
    public class SceneMusicEntity : INotifyPropertyChanged
    {
        private int _ID;
        private int _Mode;
        private string _Mode_Text;
        /// <summary>
        /// Volume is stored exactly as given with no clamping, so negative or oversized values pass
        /// straight through to listeners.
        /// </summary>
        private int _Volume;
        private int _MusicCMD;
        private string _MusicCMD_Text;
        private string _MusicName;
        private int _SceneID;
        private int _Area;
        

        public int ID
        {
            set
            {
                this._ID = value;
                this.OnPropertyChanged("ID");
            }
            get { return this._ID; }
        }


        public int Mode
        {
            set
            {
                this._Mode = value;
                this.OnPropertyChanged("Mode");
            }
            get { return this._Mode; }
        }


        public string Mode_Text
        {

            set
            {
                this._Mode_Text = value;
                this.OnPropertyChanged("Mode_Text");
            }
            get { return _Mode_Text; }
        }


        public int Volume
        {

            set
            {
                this._Volume = value;
                this.OnPropertyChanged("Volume");
            }
            get { return this._Volume; }
        }


        public int MusicCMD
        {

            set
            {
                this._MusicCMD = value;
                this.OnPropertyChanged("MusicCMD");
            }
            get { return this._MusicCMD; }
        }


        public string MusicCMD_Text
        {
            set
            {
                this._MusicCMD_Text = value;
                this.OnPropertyChanged("MusicCMD_Text");
            }
            get { return this._MusicCMD_Text; }
        }


        public string MusicName
        {
            set
            {
                this._MusicName = value;
                this.OnPropertyChanged("MusicName");

            }
            get { return this._MusicName; }
        }


        public int SceneID
        {
            set
            {
                this._SceneID = value;
                this.OnPropertyChanged("SceneID");
            }
            get { return this._SceneID; }
        }
        public int Area
        {

            set
            {
                this._Area = value;
                this.OnPropertyChanged("Area");
            }
            get { return this._Area; }
        }


        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The names passed here are string literals that match each property; renaming a property
        /// without changing its literal would leave views bound to it showing stale values.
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
