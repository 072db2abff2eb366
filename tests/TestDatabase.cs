using System;
using Commun;
using Data;
using HostDevice;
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

    /// <summary>
    /// The host stand-in, started on free loopback ports for each test; Request sends through
    /// TcpService and gives the reply.
    /// </summary>
    public abstract class HostDeviceTest : IDisposable
    {
        protected const string Imei = "000000000001";
        protected readonly DeviceHost host = new DeviceHost(new HostOptions { TcpPort = 0, UdpPort = 0, HttpPort = 0 });

        protected HostDeviceTest()
        {
            host.Start();
        }

        public void Dispose()
        {
            host.Dispose();
        }

        protected string Request(string message)
        {
            StringResult result = TcpService.RequestData("127.0.0.1", host.TcpPort, message);
            Assert.True(result.Result, result.ErrorMessage);
            return result.StringValue;
        }
    }
}
