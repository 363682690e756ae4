// Starts the stand-in monitoring server: PowerTrackServer [port], 5080 by default.
using System;
using System.Globalization;
using System.Threading;

namespace PowerTrackServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : 5080;
            using (var server = new Server(port))
            {
                server.Start();
                Console.WriteLine("PowerTrackServer listening on " + server.BaseAddress);
                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
                stop.Wait();
            }
        }
    }
}
