// Stand-in for the home controller (the host device), not the controller: a plain program on
// 127.0.0.1 that answers the requests BelraLix sends so that its code can run without the device.
using System;
using System.Reflection;
using System.Threading;

[assembly: AssemblyVersion("1.0.0.0")]

namespace HostDevice
{
    /// <summary>
    /// Settings of the stand-in, from "--name value" arguments.
    /// </summary>
    public class HostOptions
    {
        public int TcpPort = 8001;
        public int UdpPort = 8000;
        public int HttpPort = 8088;
        public string Imei = "000000000001";
        public string User = "admin";
        public string Password = "admin";
        /// <summary>A folder whose files are the music list, or names separated by ','.</summary>
        public string Music = "";
        /// <summary>The program version the update check offers, with the package it serves.</summary>
        public string Version = "";
        public string Package = "";
        /// <summary>The database the program uploads (FTP, then DATABASE UPLOAD): DEVICE knows only
        /// its Devices. Empty knows every device.</summary>
        public string Database = "";

        public static HostOptions Parse(string[] args)
        {
            HostOptions options = new HostOptions();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                string value = args[i + 1];
                switch (args[i])
                {
                    case "--tcp": options.TcpPort = int.Parse(value); break;
                    case "--udp": options.UdpPort = int.Parse(value); break;
                    case "--http": options.HttpPort = int.Parse(value); break;
                    case "--imei": options.Imei = value; break;
                    case "--user": options.User = value; break;
                    case "--password": options.Password = value; break;
                    case "--music": options.Music = value; break;
                    case "--version": options.Version = value; break;
                    case "--package": options.Package = value; break;
                    case "--database": options.Database = value; break;
                    default: throw new ArgumentException("unknown argument " + args[i]);
                }
            }
            return options;
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            DeviceHost host = new DeviceHost(HostOptions.Parse(args));
            host.Start();
            Console.WriteLine("Host device stand-in on 127.0.0.1: TCP {0}, UDP {1}, HTTP {2}", host.TcpPort, host.UdpPort, host.HttpPort);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
