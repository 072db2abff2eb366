/*
 * Holds one device-type group record as plain get/set properties over private fields. Only the
 * ImgIco and Descrption setters raise the change event. The ID, GrpID, GRPName and Index setters
 * store their values without raising anything, so listeners get no notice when those four change.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace Data
{
    public class DeviceTypeGrpEntity
    {
        private int _id;
        private int _grpID;
        /// <summary>
        /// Starts as an empty string rather than null, unlike the other string fields, so GRPName
        /// reads as "" until it is set.
        /// </summary>
        private string _gRPName = string.Empty;
        private int _index;
        private string _imgIco;
        private string _Descrption;

        public int ID
        {

            set
            {
                this._id = value;
            }
            get { return this._id; }
        }


        public int GrpID
        {

            set
            {
                this._grpID = value;
            }
            get { return this._grpID; }
        }


        public string GRPName
        {

            set
            {
                this._gRPName = value;
            }
            get { return this._gRPName; }
        }

        public int Index
        {

            set
            {
                this._index = value;
            }
            get { return this._index; }
        }


        public string ImgIco
        {

            set
            {
                this._imgIco = value;
                this.OnPropertyChanged("ImgIco");
            }
            get { return this._imgIco; }
        }

        public string Descrption
        {
            set { this._Descrption = value; this.OnPropertyChanged("Descrption"); }
            get { return this._Descrption; }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given name only when at least one handler is attached;
        /// with no handlers the call does nothing and the setter has already stored the value.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
}
