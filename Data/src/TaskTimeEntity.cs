/*
 * Holds one time rule of a task: a comparison mode, a comma-separated list of day digits, an hour
 * and minute, and a priority. Three read-only properties build display text on each read: weekday
 * names, a comparison label and an hour-minute string. The setters announce only the raw property
 * names, never the derived ones.
 */
using System;
using System.ComponentModel;

namespace Data
{
    public class TaskTimeEntity : INotifyPropertyChanged
    {
        private int _ID;
        private int _TaskID;
        private int _compareMode;
        private string _Date;
        private int _Hour;
        private int _Min;
        private int _index;
        private int _Priority;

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


        public int compareMode
        {

            set
            {
                this._compareMode = value;
                this.OnPropertyChanged("compareMode");
            }
            get { return this._compareMode; }
        }


        public string Date
        {

            set
            {
                this._Date = value;
                this.OnPropertyChanged("Date");
            }
            get { return this._Date; }
        }


        public int Hour
        {

            set
            {
                this._Hour = value;
                this.OnPropertyChanged("Hour");
            }
            get { return this._Hour; }
        }


        public int Min
        {

            set
            {
                this._Min = value;
                this.OnPropertyChanged("Min");
            }
            get { return this._Min; }
        }


        public int index
        {

            set
            {
                this._index = value;
            }
            get { return this._index; }
        }


        public int Priority
        {

            set
            {
                this._Priority = value;
                this.OnPropertyChanged("Priority");
            }
            get { return this._Priority; }
        }

        public string StrDate
        {
            get {
                // A null day list gives an empty string rather than an exception.
                if (_Date != null)
                {
                    // Replacement order matters. The full list 1,2,3,4,5,6,7 is first turned into
                    // the every-day label, which contains no digits, so the later single-digit
                    // replacements leave it alone. Otherwise each digit becomes its weekday label,
                    // so 1,3,5 becomes the Monday, Wednesday and Friday labels joined by the
                    // original commas.
                    return _Date.Replace("1,2,3,4,5,6,7", "每天").Replace("1", "周一").Replace("2", "周二").Replace("3", "周三").Replace("4", "周四").Replace("5", "周五").Replace("6", "周六").Replace("7", "周日");
                }
                else
                {
                    return "";
                }
            }
        }


        public string StrCompareMode
        {
            get
            {
                // This is the same code mapping as in the condition entity: 0, 1 and 2 give the
                // equal, less-than and greater-than labels, and any other code gives an empty
                // string.
                if (_compareMode == 0)
                {
                    return "等于";
                }
                else if (_compareMode == 1)
                {
                    return "小于";
                }
                else if (_compareMode == 2)
                {
                    return "大于";
                }
                else
                {
                    return "";
                }
            }
        }

        public string StrTime
        {
            get
            {
                // There is no zero padding or range check: Hour 8 and Min 5 give 8时5分, and values
                // such as 25 or 61 pass straight into the text.
                return _Hour.ToString() + "时" + _Min.ToString() + "分";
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
