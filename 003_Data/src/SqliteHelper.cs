using System.Configuration;
using System.Data;
using System.Data.SQLite;

namespace Data
{
    /// <summary>
    /// IDataHelper over the SQLite database named by the "DatabaseConnString" connection string.
    /// CloseConnection releases the database file (for a file swap) and refuses every call until
    /// CanConnection is set true again: a refused call gives null, -1 or an empty DataSet.
    /// </summary>
    public class SqliteHelper : IDataHelper
    {
        private readonly string _connectionString;

        public bool CanConnection { get; set; }

        public SqliteHelper()
        {
            _connectionString = ConfigurationManager.ConnectionStrings["DatabaseConnString"].ConnectionString;
            CanConnection = true;
        }

        public void CloseConnection()
        {
            CanConnection = false;
            SQLiteConnection.ClearAllPools();
        }

        private SQLiteConnection OpenConnection()
        {
            SQLiteConnection conn = new SQLiteConnection(_connectionString);
            conn.Open();
            return conn;
        }

        public object GetScalarObject(string sql)
        {
            if (!CanConnection) return null;
            using (SQLiteConnection conn = OpenConnection())
            using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
            {
                return cmd.ExecuteScalar();
            }
        }

        public int ExecuteCommand(string sql)
        {
            if (!CanConnection) return -1;
            using (SQLiteConnection conn = OpenConnection())
            using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        public IDataReader GetReader(string sql)
        {
            if (!CanConnection) return null;
            SQLiteConnection conn = OpenConnection();
            SQLiteCommand cmd = new SQLiteCommand(sql, conn);
            return cmd.ExecuteReader(CommandBehavior.CloseConnection);
        }

        public DataSet GetDateSet(string sql)
        {
            DataSet ds = new DataSet();
            if (!CanConnection) return ds;
            using (SQLiteConnection conn = OpenConnection())
            using (SQLiteDataAdapter da = new SQLiteDataAdapter(sql, conn))
            {
                da.Fill(ds);
            }
            return ds;
        }
    }
}
