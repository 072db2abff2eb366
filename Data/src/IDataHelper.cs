using System.Data;

namespace Data
{
    /// <summary>
    /// Raw SQL access over the program's database, as the screens and ParameterTableHelper use it.
    /// </summary>
    public interface IDataHelper
    {
        object GetScalarObject(string sql);

        /// <summary>
        /// Returns the number of rows the statement changed.
        /// </summary>
        int ExecuteCommand(string sql);

        /// <summary>
        /// The reader owns its connection, which closes with the reader.
        /// </summary>
        IDataReader GetReader(string sql);

        DataSet GetDateSet(string sql);
    }
}
