/*
 * Holds one task: its name, codes for type, function and execution style, an enabled flag, an
 * area, an icon file name, and two lists of child conditions and time rules. Setters for display
 * fields raise PropertyChanged, while ID, Type, FunctionID, ExecStyle, Index and Enabled store
 * silently. ShowImgIco builds a bitmap from ImgIco and the executable's folder on each read, and
 * the ImgIco setter announces both names so the picture reloads. The constructor puts the task in
 * its off display state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Media.Imaging;
using System.IO;
using System.Windows;

namespace Data
{
    public class TaskEntity : INotifyPropertyChanged
    {
        private int _ID;
        private string _Name;
        private int _type;
        private int _FunctionID;
        private int _ExecStyle;
        private int _index;
        private bool _enabled;
        private string _imgIco;
       	private Visibility _OnVisibility;
        private Visibility _OffVisibility;
        /// <summary>
        /// Both lists start empty so callers can add items at once; the list setters accept any
        /// reference, including null, which the getters would then return.
        /// </summary>
        private List<TaskConditionEntity> _listTaskCondition = new List<TaskConditionEntity>();
        private List<TaskTimeEntity> _listTaskTime = new List<TaskTimeEntity>();
        private int _AreaID;
        private string _AreaName;
        public TaskEntity()
        {
            OffVisibility = Visibility.Visible;
            // The two visibility properties are independent, and setting one never changes the
            // other, so a caller switching state must set both.
            OnVisibility = Visibility.Collapsed;
            AreaName = "顶级";
        }

        public int ID
        {

            set
            {
                this._ID = value;
            }
            get { return this._ID; }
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


        public int Type
        {

            set
            {
                this._type = value;
            }
            get { return this._type; }
        }


        public int FunctionID
        {

            set
            {
                this._FunctionID = value;
            }
            get { return this._FunctionID; }
        }


        public int ExecStyle
        {

            set
            {
                this._ExecStyle = value;
            }
            get { return this._ExecStyle; }
        }


        public int Index
        {

            set
            {
                this._index = value;
            }
            get { return this._index; }
        }


        public bool Enabled
        {

            set
            {
                this._enabled = value;
            }
            get { return this._enabled; }
        }


        public string ImgIco
        {
            set
            {
                this._imgIco = value;
                this.OnPropertyChanged("ImgIco");
                // ShowImgIco has no setter, so this extra notice is what makes bound image views
                // read it again after the file name changes.
                this.OnPropertyChanged("ShowImgIco");
            }
            get { return this._imgIco; }
        }
       		
        public Visibility OnVisibility
        {
            set
            {
                this._OnVisibility = value;
                this.OnPropertyChanged("OnVisibility");
            }
            get { return this._OnVisibility; }
        }


        public Visibility OffVisibility
        {
            set
            {
                this._OffVisibility = value;
                this.OnPropertyChanged("OffVisibility");
            }
            get { return this._OffVisibility; }
        }

        public BitmapImage ShowImgIco
        {
            get
            {
                // Uses the folder of the running executable, so icon files are looked up beside
                // the program rather than in the current working directory; this runs even when no
                // icon name is set.
                string curPath = Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);

                // A null or empty icon name gives a null image instead of a path to a missing
                // file.
                if (string.IsNullOrEmpty(this._imgIco)) return null;
                else
                {
                    // For example, with the executable in folder D and ImgIco set to a.png, the
                    // path is D\UserImages\a.png; a new BitmapImage is created on every read.
                    string filePath = curPath + "\\UserImages\\" + this._imgIco;
                    return new BitmapImage(new Uri(filePath, UriKind.RelativeOrAbsolute));
                }
            }
        }


        public int AreaID
        {
            set
            {
                this._AreaID = value;
                this.OnPropertyChanged("AreaID");
            }
            get { return this._AreaID; }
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

        /// <summary>
        /// The getter hands out the stored list reference, so items added or removed through it
        /// change this task directly and raise no change event.
        /// </summary>
        public List<TaskConditionEntity> listTaskCondition
        {
            set { _listTaskCondition = value; }
            get { return _listTaskCondition; }
        }


        public List<TaskTimeEntity> listTaskTime
        {
            set { _listTaskTime = value; }
            get { return _listTaskTime; }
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
