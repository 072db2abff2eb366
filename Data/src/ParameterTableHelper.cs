/*
 * Reads and writes rows of the Parameters table through one shared data helper, obtained once when
 * the class is first used. SQL text is built by formatting names and values into the query after
 * their single quotes are doubled. Reads only consider rows with Enabled=1, while the update
 * matches by name alone and so also changes disabled rows. The full-table read maps each row onto
 * a ParameterEntity through the private loader.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
namespace Data
{
     public class ParameterTableHelper
        {
         private static IDataHelper dataHelper = DataHelper.GetDataHelper();

         #region ExecuteQuery with return value
         public static string GetParaValue(string paraName)
         {
             string sql = string.Format("select [ParaValue] from [Parameters] where [ParaName]='{0}' and Enabled=1", EscapeSql(paraName));
             // Returns the first column of the first result as text, by calling ToString on the
             // scalar object the helper returns.
             return dataHelper.GetScalarObject(sql).ToString();
         }

         public static int UpdateParaValue(string paraName, string paraValue)
         {
             // Placeholder {0} takes the name and {1} the value, so the argument order is the
             // reverse of their order in the text; the helper's ExecuteCommand result is returned
             // unchanged.
             string sql = string.Format(" update [Parameters] set ParaValue='{1}' where ParaName='{0}'", EscapeSql(paraName), EscapeSql(paraValue));
             return dataHelper.ExecuteCommand(sql);
         }
         public static List<ParameterEntity> GetParameterValueAll()
         {
             string sql = string.Format("select * from [Parameters] where  Enabled=1");
             List<ParameterEntity> pl = new List<ParameterEntity>();
             using (IDataReader reader = dataHelper.GetReader(sql))
             {
                 // A null reader yields an empty list instead of an error, and the using block
                 // disposes the reader once all rows are read.
                 if (reader != null)
                 {
                     while (reader.Read())
                     {
                         ParameterEntity entity = new ParameterEntity();
                         parameterloadreader(reader, entity);
                         pl.Add(entity);
                     }
                 }
             }
             return pl;

         }

         private static string EscapeSql(string value)
         {
             // Doubles each single quote so the value stays inside its SQL string literal, for
             // example O'Neil becomes O''Neil; null stays null, which string.Format renders as an
             // empty string.
             return value == null ? null : value.Replace("'", "''");
         }
         #endregion

         #region IDataReader ExecuteQuery

         #region ParameterLoadReader

         private static void parameterloadreader(IDataReader reader, ParameterEntity entity)
         {
             // Does nothing unless the reader and entity both exist and the reader is open; any
             // column holding DBNull is skipped, leaving that property at its default.
             if (reader != null && entity != null && (!reader.IsClosed))
             {
                 if (!Convert.IsDBNull(reader["ID"])) entity.ID = int.Parse(reader["ID"].ToString());

                 if (!Convert.IsDBNull(reader["ParaName"])) entity.ParaName = reader["ParaName"].ToString();
                 if (!Convert.IsDBNull(reader["ParaValue"])) entity.ParaValue = reader["ParaValue"].ToString();
                 // This is an unboxing cast, so it throws InvalidCastException unless the stored
                 // column value is a bool.
                 if (!Convert.IsDBNull(reader["Enabled"])) entity.Enabled = (bool)reader["Enabled"];
                 if (!Convert.IsDBNull(reader["Description"])) entity.Description = reader["Description"].ToString();
                 

             }
         }
         #endregion

         #endregion

        }
}
