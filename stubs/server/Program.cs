// Starts the catalog server stand-in: CatalogServer.exe [data folder] [state folder] [prefix]
using System;
using System.IO;
using System.Threading;

namespace CatalogServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string exeDir = AppDomain.CurrentDomain.BaseDirectory;
            string data = args.Length > 0 ? args[0] : Path.Combine(exeDir, "data");
            string state = args.Length > 1 ? args[1] : Path.Combine(exeDir, "state");
            string prefix = args.Length > 2 ? args[2] : "http://*:80/";
            Server server = new Server(data, state);
            server.Start(prefix);
            Console.WriteLine("catalog server stand-in on " + prefix + ", data " + data + ", state " + state);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
