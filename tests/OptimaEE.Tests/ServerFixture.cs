using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using OPTIMA_EE;
using OPTIMA_EE.Model;
using OPTIMA_EE.Service;
using PRIDETRO;
using Xunit;

namespace OptimaEE.Tests
{
    /// <summary>
    /// Starts the server stand-in in-process on a free port and joins the shared API to it as
    /// FormStart does, with a config.ini of its own. Tests that use it run one at a time, since
    /// the API, its token and that config are shared.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        public OptimaServerStandIn.ServeurOptima Serveur { get; }
        public string Scheme { get; }
        /// <summary>The folder of the config.ini that Tools reads.</summary>
        public string Config { get; }

        public ServerFixture()
        {
            var libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            int port = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            string dossier = Path.Combine(Path.GetTempPath(), "optima-tests-" + Guid.NewGuid().ToString("N"));
            Serveur = new OptimaServerStandIn.ServeurOptima(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed.json"), dossier);
            Serveur.Demarrer(port);
            string host = "127.0.0.1:" + port;
            Config = Path.Combine(dossier, "config") + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(Config);
            File.WriteAllText(Config + "config.ini", "[OPTIMA EE]\nhost=" + host + "\nautoriserHttp=1\n");
            typeof(Tools).GetField("strCommonApplicationData", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Config);
            Scheme = OptimaEEContext.Api.InitializeHost(host);
            OptimaEEContext.Host = host;
            OptimaEEContext.HostName = "127.0.0.1";
            OptimaEEContext.Scheme = Scheme;
        }

        public Utilisateur LoginAdmin()
        {
            return new LoginService(OptimaEEContext.Api).Login(1, "admin", "fr_FR");
        }

        public void Dispose()
        {
            Serveur.Dispose();
        }
    }

    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }
}
