using System;
using System.Configuration;
using System.IO;

namespace Data
{
    /// <summary>
    /// Hands out the one data helper the program shares, and backs up, restores and rebuilds the
    /// database it works on. path is the application folder Setting computes; the live database
    /// is the file DatabaseConnString names.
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

        /// <summary>
        /// Copies the database to path + appSettings DataBaseBackupDir, as
        /// &lt;database file name&gt;_yyyyMMddHHmmss, and returns that file.
        /// </summary>
        public static string DatabaseBackup(string path)
        {
            SqliteHelper helper = (SqliteHelper)GetDataHelper();
            string dir = Path.Combine(path, ConfigurationManager.AppSettings["DataBaseBackupDir"].TrimStart('\\', '/'));
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, Path.GetFileName(helper.DatabaseFile) + "_" + DateTime.Now.ToString("yyyyMMddHHmmss"));
            helper.Copy(file, false);
            return file;
        }

        /// <summary>
        /// Replaces the whole database with the contents of file, a backup made above.
        /// </summary>
        public static void DatabaseRestore(string file, string path)
        {
            ((SqliteHelper)GetDataHelper()).Copy(file, true);
        }

        /// <summary>
        /// Drops every table and rebuilds the starting database from the schema script.
        /// </summary>
        public static void DatabaseInitialize(string path)
        {
            ((SqliteHelper)GetDataHelper()).Initialize();
        }
    }
}
