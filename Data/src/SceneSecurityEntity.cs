/*
 * Holds one scene's security action (a delay, a target area, and an arm or disarm command) as
 * bindable properties whose setters raise PropertyChanged. The constructor gives AreaName the
 * top-level label until a caller sets a real area name. CMDName is derived from SecurityCMD, so
 * the SecurityCMD setter raises change notices for both names.
 */
using System;
using System.ComponentModel;
namespace Data
{
    public class SceneSecurityEntity : INotifyPropertyChanged
    {
        private int _ID;
        private int _SceneID;
        private int _SecurityDelay;
        private int _SecurityAreaID;
        private string _AreaName;
        private int _SecurityCMD;
        /// <summary>
        /// The assignment goes through the property setter, but no handler can be attached during
        /// construction, so no event fires here.
        /// </summary>
        public SceneSecurityEntity()
        {
            AreaName = "顶级";
        }

        public int ID
        {
            set
            {
                this._ID = value;
                this.OnPropertyChanged("ID");
            }
            get { return this._ID; }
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


        public int SecurityDelay
        {

            set
            {
                this._SecurityDelay = value;
                this.OnPropertyChanged("SecurityDelay");
            }
            get { return this._SecurityDelay; }
        }


        public int SecurityAreaID
        {

            set
            {
                this._SecurityAreaID = value;
                this.OnPropertyChanged("SecurityAreaID");
            }
            get { return this._SecurityAreaID; }
        }


        public string AreaName
        {

            set
            {
                this._AreaName = value;
                this.OnPropertyChanged("AreaName");
            }
            get { return this._AreaName; }
        }


        public int SecurityCMD
        {

            set
            {
                this._SecurityCMD = value;
                this.OnPropertyChanged("SecurityCMD");
                // Without this second notice, views bound to CMDName would keep showing the old
                // label after SecurityCMD changes.
                this.OnPropertyChanged("CMDName");
            }
            get { return this._SecurityCMD; }
        }

        public string CMDName
        {
            get {
                // Only code 1 maps to the arm label; every other value, including 0 and negatives,
                // yields the disarm label.
                if(_SecurityCMD==1){
                    return "布防";
                }
                else
                {
                    return "撤防";
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
