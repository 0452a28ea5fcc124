// Stand-in for the access-control server: starts it on 127.0.0.1 at the port given.
// Usage: OptimaServerStandIn.exe <port> [work folder]
using System;
using System.IO;
using System.Threading;

namespace OptimaServerStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port;
            if (args.Length < 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("Usage: OptimaServerStandIn.exe <port> [work folder]");
                return 2;
            }
            string dossier = args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "optima-server-standin");
            string seed = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed.json");
            using (var serveur = new ServeurOptima(seed, dossier))
            {
                serveur.Demarrer(port);
                Console.WriteLine($"Server stand-in listening on http://127.0.0.1:{port}/nancy/ (work folder {dossier})");
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
