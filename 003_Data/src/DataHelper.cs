namespace Data
{
    /// <summary>
    /// Hands out the one data helper the program shares.
    /// </summary>
    public static class DataHelper
    {
        private static IDataHelper _dataHelper;

        public static IDataHelper GetDataHelper()
        {
            if (_dataHelper == null)
                _dataHelper = new SqliteHelper();
            return _dataHelper;
        }
    }
}
