using Data;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BelraLix.Tests
{
    /// <summary>
    /// The test database is the file the test config's DatabaseConnString names; each test
    /// rebuilds the tables it uses.
    /// </summary>
    public static class TestDatabase
    {
        public static void Execute(params string[] sqls)
        {
            foreach (string sql in sqls)
                DataHelper.GetDataHelper().ExecuteCommand(sql);
        }
    }
}
