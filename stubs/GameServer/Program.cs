// Stand-in for the game's web-service server: runs it on the port given as argument until Enter or Ctrl+C.
using System;
using System.Globalization;
using System.IO;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        /// <summary>Arguments: [port (0 = free port)] [place file, lines "zipcode;city;state;country;latitude;longitude"].</summary>
        public static void Main(string[] args)
        {
            using (var server = Server.Start(args.Length > 0 ? int.Parse(args[0]) : 0))
            {
                if (args.Length > 1)
                    foreach (var line in File.ReadAllLines(args[1]))
                    {
                        var f = line.Split(';');
                        if (f.Length >= 6)
                            server.Store.AddPlace(f[0], f[1], f[2], f[3], double.Parse(f[4], CultureInfo.InvariantCulture), double.Parse(f[5], CultureInfo.InvariantCulture));
                    }
                Console.WriteLine(server.Url);
                var done = new ManualResetEventSlim();
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; done.Set(); };
                new Thread(() => { if (Console.ReadLine() != null) done.Set(); }) { IsBackground = true }.Start();
                done.Wait();
            }
        }
    }
}
