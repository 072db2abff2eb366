/*
 * Runs SQL text against a SQLite database and wraps every outcome in a result object instead of
 * letting exceptions escape. Each call opens its own connection from the shared connection string,
 * runs one statement or a batch, and disposes the connection before returning. Callers check
 * Result first: the result classes set it to true when a value is assigned and to false when
 * ErrorMessage is assigned, so the last assignment decides it.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;

namespace Data
{
    public static class DbHelper
    {
        /// <summary>
        /// Read once by the static constructor and shared by all methods; it is not changed
        /// afterwards.
        /// </summary>
        private static string ConnectionStr;

        static DbHelper()
        {
            // Runs before the first use of DbHelper; if this line throws, for example because no
            // connection string with that name exists, the exception surfaces as a
            // TypeInitializationException on this and every later use of the class.
            ConnectionStr = System.Configuration.ConfigurationManager.ConnectionStrings["DatabaseConnString"].ConnectionString;
        }

        /// <summary>
        /// 执行Sql语句返回DataTable
        /// </summary>
        /// <param name="Sql"></param>
        /// <returns>返回DataTable对象</returns>
        public static DataTableResult GetDataTable(string Sql)
        {
            DataSet ds = new DataSet();
            DataTableResult dataResult = new DataTableResult();
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(ConnectionStr))
                {
                    conn.Open();
                    using (SQLiteCommand sqlCmd = new SQLiteCommand(Sql, conn))
                    {
                        // Fill adds one DataTable per result set the statement returns, and only
                        // the first is kept. A statement with no result set leaves Tables empty,
                        // so indexing [0] throws and the error branch runs.
                        SQLiteDataAdapter da = new SQLiteDataAdapter(sqlCmd);
                        da.Fill(ds);
                        dataResult.DataTableValue = ds.Tables[0];
                    }
                    conn.Close();
                }
            }
            catch (Exception ex)
            {
                // Only the message is kept, so the exception type and stack trace are lost, and
                // DataTableValue stays null.
                dataResult.ErrorMessage = ex.Message;
            }
            return dataResult;
        }

        /// <summary>
        /// 执行Sql语句ExecuteScalar返回第一行第一列结果对象
        /// </summary>
        /// <param name="Sql"></param>
        /// <returns></returns>
        public static ObjectResult GetScalarObject(string Sql)
        {
            ObjectResult objResult = new ObjectResult();
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(ConnectionStr))
                {
                    conn.Open();
                    using (SQLiteCommand sqlCmd = new SQLiteCommand(Sql, conn))
                    {
                        // ExecuteScalar gives null when no row comes back and DBNull.Value when
                        // the first column is null; either way Result becomes true, so callers
                        // must test ObjectValue as well.
                        objResult.ObjectValue = sqlCmd.ExecuteScalar();
                    }
                    conn.Close();
                }
            }
            catch (Exception ex)
            {
                objResult.ErrorMessage = ex.Message;
            }
            return objResult;
        }

        /// <summary>
        /// 执行Sql命令数组事物处理
        /// </summary>
        /// <param name="Sqls"></param>
        /// <returns></returns>
        public static BoolResult ExecuteNonQuery(List<string> Sqls)
        {
            BoolResult boolResult = new BoolResult();
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(ConnectionStr))
                {
                    conn.Open();
                    // All statements share one transaction: if any statement or the commit throws,
                    // the inner catch records the message and rolls back, so either every
                    // statement takes effect or none does.
                    using (DbTransaction tran = conn.BeginTransaction())
                    {
                        try
                        {
                            using (SQLiteCommand sqlCmd = new SQLiteCommand(conn))
                            {
                                // An empty list runs nothing and still commits, giving Result true
                                // and BoolValue true.
                                foreach (string Sql in Sqls)
                                {
                                    sqlCmd.CommandText = Sql;
                                    sqlCmd.ExecuteNonQuery();
                                }
                            }
                            tran.Commit();
                            boolResult.BoolValue = true;
                        }
                        catch (Exception ex)
                        {
                            boolResult.ErrorMessage = ex.Message;
                            // If Rollback itself throws, the outer catch replaces the recorded
                            // message with the rollback error.
                            tran.Rollback();
                        }
                    }
                    conn.Close();
                }
            }
            catch (Exception ex)
            {
                 boolResult.ErrorMessage = ex.Message;
            }
            return boolResult;
        }

        /// <summary>
        /// Single-statement variant with no explicit transaction. The affected-row count is
        /// discarded, so a statement that matches no rows still reports BoolValue true.
        /// </summary>
        public static BoolResult ExecuteNonQuery(String Sql)
        {
            BoolResult boolResult = new BoolResult();
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(ConnectionStr))
                {
                    conn.Open();
                    using (SQLiteCommand sqlCmd = new SQLiteCommand(conn))
                    {
                        sqlCmd.CommandText = Sql;
                        sqlCmd.ExecuteNonQuery();
                        boolResult.BoolValue = true;
                    }
                    conn.Close();
                }
            }
            catch (Exception ex)
            {
                boolResult.ErrorMessage = ex.Message;
            }
            return boolResult;
        }
    }

    /// <summary>
    /// 表示Bool执行结果的类
    /// </summary>
    public class BoolResult
    {
        private bool _result;

        /// <summary>
        /// Result can be set only through the other setters, which ties it to whichever of
        /// ErrorMessage or BoolValue was assigned last. For example, setting ErrorMessage gives
        /// Result false, and a later BoolValue = true makes it true again while the old message
        /// remains.
        /// </summary>
        public bool Result
        {
            get { return _result; }
            private set { _result = value; }
        }

        private string _errorMessage;

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set { _errorMessage = value; Result = false; }
        }

        private bool _boolValue;

        public bool BoolValue
        {
            get { return _boolValue; }
            set { _boolValue = value; Result = true; }
        }

        /// <summary>
        /// A fresh instance reads as failed with no message, so a method that returns it untouched
        /// reports failure.
        /// </summary>
        public BoolResult()
        {
            Result = false;
            _errorMessage = null;
            _boolValue = false;
        }
    }

    /// <summary>
    /// 表示数据对象执行结果的类
    /// </summary>
    public class DataTableResult
    {
        private bool _result;

        public bool Result
        {
            get { return _result; }
            private set { _result = value; }
        }

        private string _errorMessage;

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set { _errorMessage = value; Result = false; }
        }

        #region 对象结果集
        private DataTable _dt;

        public DataTable DataTableValue
        {
            get { return _dt; }
            // Assigning even a null table marks the result as successful.
            set { _dt = value; Result = true; }
        }

        public DataTableResult()
        {
            Result = false;
            _errorMessage = null;
            _dt = null;
        }
        #endregion
    }

    /// <summary>
    /// 表示单值对象的类
    /// </summary>
    public class ObjectResult
    {
        private bool _result;

        public bool Result
        {
            get { return _result; }
            private set { _result = value; }
        }

        private string _errorMessage;

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set { _errorMessage = value; Result = false; }
        }

        private object _objectValue;

        public object ObjectValue
        {
            get { return _objectValue; }
            set { _objectValue = value; Result = true; }
        }

        public ObjectResult()
        {
            Result = false;
            _errorMessage = null;
            _objectValue = null;
        }
    }

    /// <summary>
    /// 表示字符串结果的类
    /// </summary>
    public class StringResult
    {
        private bool _result;

        public bool Result
        {
            get { return _result; }
            private set { _result = value; }
        }

        private string _errorMessage;

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set { _errorMessage = value; Result = false; }
        }

        private string _stringValue;

        public string StringValue
        {
            get { return _stringValue; }
            // StringValue follows the same pattern: assigning it sets Result true, while assigning
            // ErrorMessage sets it false.
            set { _stringValue = value; Result = true; }
        }

        public StringResult()
        {
            Result = false;
            _errorMessage = null;
            _stringValue = null;
        }
    }
}
