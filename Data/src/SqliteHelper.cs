using System;
using System.Configuration;
using System.Data;
using System.Data.SQLite;
using System.IO;

namespace Data
{
    /// <summary>
    /// IDataHelper over the SQLite database named by the "DatabaseConnString" connection string.
    /// CloseConnection releases the database file (for a file swap) and refuses every call until
    /// CanConnection is set true again: a refused call gives null, -1 or an empty DataSet.
    /// A missing database file is created from the schema script, folder included.
    /// </summary>
    public class SqliteHelper : IDataHelper
    {
        private readonly string _connectionString;

        public bool CanConnection { get; set; }

        /// <summary>
        /// The database file, with |DataDirectory| expanded to the application folder.
        /// </summary>
        public string DatabaseFile { get; private set; }

        public SqliteHelper()
        {
            _connectionString = ConfigurationManager.ConnectionStrings["DatabaseConnString"].ConnectionString;
            CanConnection = true;
            string source = new SQLiteConnectionStringBuilder(_connectionString).DataSource;
            if (source.StartsWith("|DataDirectory|", StringComparison.OrdinalIgnoreCase))
            {
                string dir = AppDomain.CurrentDomain.GetData("DataDirectory") as string ?? AppDomain.CurrentDomain.BaseDirectory;
                source = Path.Combine(dir, source.Substring("|DataDirectory|".Length).TrimStart('\\', '/'));
            }
            DatabaseFile = Path.GetFullPath(source);
            if (!File.Exists(DatabaseFile))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(DatabaseFile));
                Initialize();
            }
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

        private static SQLiteCommand NewCommand(string sql, SQLiteConnection conn, SQLiteParameter[] parameters)
        {
            SQLiteCommand cmd = new SQLiteCommand(sql, conn);
            cmd.Parameters.AddRange(parameters);
            return cmd;
        }

        public object GetScalarObject(string sql)
        {
            return GetScalarObject(sql, new SQLiteParameter[0]);
        }

        public object GetScalarObject(string sql, params SQLiteParameter[] parameters)
        {
            if (!CanConnection) return null;
            using (SQLiteConnection conn = OpenConnection())
            using (SQLiteCommand cmd = NewCommand(sql, conn, parameters))
            {
                return cmd.ExecuteScalar();
            }
        }

        public int ExecuteCommand(string sql)
        {
            return ExecuteCommand(sql, new SQLiteParameter[0]);
        }

        public int ExecuteCommand(string sql, params SQLiteParameter[] parameters)
        {
            if (!CanConnection) return -1;
            using (SQLiteConnection conn = OpenConnection())
            using (SQLiteCommand cmd = NewCommand(sql, conn, parameters))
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
            return GetDateSet(sql, new SQLiteParameter[0]);
        }

        public DataSet GetDateSet(string sql, params SQLiteParameter[] parameters)
        {
            DataSet ds = new DataSet();
            if (!CanConnection) return ds;
            using (SQLiteConnection conn = OpenConnection())
            using (SQLiteCommand cmd = NewCommand(sql, conn, parameters))
            using (SQLiteDataAdapter da = new SQLiteDataAdapter(cmd))
            {
                da.Fill(ds);
            }
            return ds;
        }

        /// <summary>
        /// Drops every table and runs the schema script (Schema.sql, embedded in Data), which
        /// creates the tables and their starting rows, in one transaction. Refused when closed.
        /// </summary>
        public void Initialize()
        {
            if (!CanConnection) return;
            string script;
            using (Stream stream = typeof(SqliteHelper).Assembly.GetManifestResourceStream("Data.Schema.sql"))
            using (StreamReader reader = new StreamReader(stream))
            {
                script = reader.ReadToEnd();
            }
            using (SQLiteConnection conn = OpenConnection())
            using (SQLiteTransaction tran = conn.BeginTransaction())
            {
                DataTable tables = new DataTable();
                using (SQLiteDataAdapter da = new SQLiteDataAdapter("select name from sqlite_master where type='table' and name not like 'sqlite_%'", conn))
                {
                    da.Fill(tables);
                }
                foreach (DataRow row in tables.Rows)
                {
                    using (SQLiteCommand drop = new SQLiteCommand("drop table [" + row[0] + "]", conn))
                    {
                        drop.ExecuteNonQuery();
                    }
                }
                using (SQLiteCommand cmd = new SQLiteCommand(script, conn))
                {
                    cmd.ExecuteNonQuery();
                }
                tran.Commit();
            }
        }

        /// <summary>
        /// Copies the whole database into the file (SQLite's backup, safe while the database is
        /// in use), or from the file into the database when restore is true. Refused when closed.
        /// </summary>
        public bool Copy(string file, bool restore)
        {
            if (!CanConnection) return false;
            using (SQLiteConnection live = OpenConnection())
            using (SQLiteConnection other = new SQLiteConnection(new SQLiteConnectionStringBuilder { DataSource = file }.ConnectionString))
            {
                other.Open();
                if (restore)
                    other.BackupDatabase(live, "main", "main", -1, null, 0);
                else
                    live.BackupDatabase(other, "main", "main", -1, null, 0);
            }
            return true;
        }
    }
}
