/*
 * Checks DbHelper's reads, its all-or-nothing batch writes and ParameterTableHelper's access to
 * parameters, all against one Parameters table. xUnit makes a new instance for every test, so the
 * constructor drops and refills the table each time and no test sees another test's changes.
 */
using System.Collections.Generic;
using Data;
using Xunit;

namespace BelraLix.Tests
{
    public class DataAccessTests
    {
        public DataAccessTests()
        {
            // Three rows in ID order: HostIP and HostPort are enabled and Hidden is disabled. The
            // tests count and filter on exactly these rows.
            TestDatabase.Execute(
                "drop table if exists [Parameters]",
                "create table [Parameters] ([ID] integer primary key autoincrement, [ParaName] varchar(50), [ParaValue] varchar(200), [Enabled] boolean, [Description] varchar(200))",
                "insert into [Parameters] (ParaName, ParaValue, Enabled) values ('HostIP', '127.0.0.1', 1)",
                "insert into [Parameters] (ParaName, ParaValue, Enabled) values ('HostPort', '8899', 1)",
                "insert into [Parameters] (ParaName, ParaValue, Enabled) values ('Hidden', 'x', 0)");
        }

        [Fact]
        public void DbHelperReadsTablesAndScalars()
        {
            DataTableResult table = DbHelper.GetDataTable("select ParaName from Parameters order by ID");
            Assert.True(table.Result);
            Assert.Equal(3, table.DataTableValue.Rows.Count);
            ObjectResult scalar = DbHelper.GetScalarObject("select ParaValue from Parameters where ParaName='HostPort'");
            Assert.True(scalar.Result);
            Assert.Equal("8899", scalar.ObjectValue);
            // A query on a missing table comes back with Result false instead of throwing.
            Assert.False(DbHelper.GetDataTable("select * from NoSuchTable").Result);
        }

        [Fact]
        public void DbHelperRollsBackTheWholeBatchWhenOneStatementFails()
        {
            BoolResult result = DbHelper.ExecuteNonQuery(new List<string>
            {
                "update Parameters set ParaValue='changed' where ParaName='HostIP'",
                "insert into NoSuchTable values (1)"
            });
            Assert.False(result.Result);
            Assert.Contains("NoSuchTable", result.ErrorMessage);
            // HostIP still holds its first value, so the update that ran before the failing insert
            // was rolled back with it.
            Assert.Equal("127.0.0.1", DbHelper.GetScalarObject("select ParaValue from Parameters where ParaName='HostIP'").ObjectValue);
        }

        [Fact]
        public void ParameterTableHelperReadsEnabledRowsAndUpdatesQuotedValues()
        {
            List<ParameterEntity> all = ParameterTableHelper.GetParameterValueAll();
            // Hidden is left out because its Enabled is 0, and the other rows keep their ID order.
            Assert.Equal(new[] { "HostIP", "HostPort" }, all.ConvertAll(p => p.ParaName).ToArray());
            Assert.True(all[0].Enabled);

            // The quote in O'Neil is stored and read back intact. UpdateParaValue returns the
            // number of changed rows: 1 here, and 0 for a name that no row has.
            Assert.Equal(1, ParameterTableHelper.UpdateParaValue("HostIP", "O'Neil"));
            Assert.Equal("O'Neil", ParameterTableHelper.GetParaValue("HostIP"));
            Assert.Equal(0, ParameterTableHelper.UpdateParaValue("It's missing", "1"));
        }
    }
}
