using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Data.Entities
{
    /// <summary>
    /// A row of one table that loads, saves and deletes itself; INDEX is its key, 0 until saved.
    /// </summary>
    public abstract class TableRow<T> : INotifyPropertyChanged where T : TableRow<T>, new()
    {
        private readonly string _table;
        private readonly string[] _columns;

        protected TableRow(string table, params string[] columns)
        {
            _table = table;
            _columns = columns;
        }

        private int _INDEX;

        public int INDEX
        {
            get { return _INDEX; }
            set { _INDEX = value; OnPropertyChanged("INDEX"); }
        }

        /// <summary>
        /// Why the last SaveRow or DeleteRow failed.
        /// </summary>
        public string ErrorMessage { get; private set; }

        /// <summary>
        /// Every row of the table, in INDEX order.
        /// </summary>
        public List<T> QueryData()
        {
            return DataManager.Query<T>("select * from [" + _table + "] order by [INDEX]");
        }

        /// <summary>
        /// Inserts the row (INDEX 0, which then becomes the new key) or updates it.
        /// </summary>
        public bool SaveRow()
        {
            return Run(() => DataManager.Save(_table, "INDEX", this, _columns) > 0);
        }

        /// <summary>
        /// Deletes the row; a row never saved has nothing to delete and succeeds.
        /// </summary>
        public bool DeleteRow()
        {
            return Run(() => DataManager.Delete(_table, "INDEX", INDEX) >= 0);
        }

        private bool Run(Func<bool> work)
        {
            try
            {
                ErrorMessage = work() ? null : DataManager.Closed;
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
            }
            return ErrorMessage == null;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
