/*
 * Holds one condition of a task: a device in an area, a comparison mode, and a numeric value to
 * compare against, plus display names for the area and device. Most setters raise PropertyChanged,
 * but ID and index store their values silently. StrCompareMode turns the integer mode into a text
 * label and is recomputed on every read.
 */
using System;
using System.ComponentModel;
namespace Data
{
    public class TaskConditionEntity : INotifyPropertyChanged
    {
        private int _ID;
        private int _TaskID;
        private int _DevArea;
        private int _DevID;
        private int _CompareMode;
        private Double _value;
        private int _index;
        private string _Description;
        private string _AreaName;
        private string _DeviceName;
        /// <summary>
        /// AreaName defaults to the top-level label until an area is assigned, and no handler
        /// exists yet to hear this first change.
        /// </summary>
        public TaskConditionEntity()
        {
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



        public int TaskID
        {

            set
            {
                this._TaskID = value;
                this.OnPropertyChanged("TaskID");
            }
            get { return this._TaskID; }
        }


        public int DevArea
        {

            set
            {
                this._DevArea = value;
                this.OnPropertyChanged("DevArea");
            }
            get { return this._DevArea; }
        }


        public int DevID
        {

            set
            {
                this._DevID = value;
                this.OnPropertyChanged("DevID");
            }
            get { return this._DevID; }
        }


        public int CompareMode
        {

            set
            {
                // Only CompareMode is announced; StrCompareMode derives from it but gets no notice
                // of its own from this setter.
                this._CompareMode = value;
                this.OnPropertyChanged("CompareMode");
            }
            get { return this._CompareMode; }
        }


        /// <summary>
        /// The property is named value in lowercase. Inside its setter, the bare word value is the
        /// implicit setter parameter, so this._value = value stores the incoming number.
        /// </summary>
        public Double value
        {

            set
            {
                this._value = value;
                this.OnPropertyChanged("value");
            }
            get { return this._value; }
        }


        /// <summary>
        /// Like ID, index is stored without any change notice.
        /// </summary>
        public int index
        {
            set
            {
                this._index = value;
            }
            get { return this._index; }
        }

        public string Description
        {
            set
            {
                this._Description = value;
                this.OnPropertyChanged("Description");
            }
            get { return this._Description; }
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

        public string DeviceName
        {

            set
            {
                this._DeviceName = value;
                this.OnPropertyChanged("DeviceName");
            }
            get { return this._DeviceName; }
        }

        public string StrCompareMode
        {
            get
            {
                // Codes 0, 1 and 2 give the equal, less-than and greater-than labels; any other
                // code, such as 3 or -1, gives an empty string.
                if (_CompareMode == 0)
                {
                    return "等于";
                }
                else if (_CompareMode == 1)
                {
                    return "小于";
                }
                else if (_CompareMode == 2)
                {
                    return "大于";
                }
                else
                {
                    return "";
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
