/*
 * Runs the installation screens' services against the shared server. It takes a print model
 * through upload, fetch, save, list and delete. It downloads a backup into a fresh temporary
 * folder. It uploads an update file and checks that the installation then reports an update in
 * progress. Each test starts logged in as admin.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using OPTIMA_EE;
using OPTIMA_EE.Model;
using OPTIMA_EE.Service;
using Xunit;

namespace OptimaEE.Tests
{
    [Collection("server")]
    public class InstallationTests
    {
        private readonly ServerFixture fixture;

        public InstallationTests(ServerFixture fixture)
        {
            this.fixture = fixture;
            fixture.LoginAdmin();
        }

        [Fact]
        public void PrintModelIsUploadedListedFetchedSavedAndDeleted()
        {
            var service = new PrintModelService(OptimaEEContext.Api);
            var xml = new XElement("modele", new XAttribute("orientation", 1), new XAttribute("libelle", "Visiteur"));
            // UploadModele returns the name the server stored the XML under. Fetching that name
            // must give back the same XML text.
            string fichier = service.UploadModele(xml);
            Assert.Equal(xml.ToString(), service.GetModele(fichier).ToString());

            // ModeleId 0 makes this an addition: the listed model comes back with a non-zero id
            // the server assigned and the same file name.
            Assert.True(service.AddOrUpdateModele(new PrintModel { ModeleId = 0, Libelle = "Visiteur", Fichier = fichier }));
            PrintModel modele = service.GetModeles().Single(m => m.Libelle == "Visiteur");
            Assert.NotEqual(0, modele.ModeleId);
            Assert.Equal(fichier, modele.Fichier);

            Assert.True(service.DeleteModele(modele));
            Assert.DoesNotContain(service.GetModeles(), m => m.ModeleId == modele.ModeleId);
        }

        [Fact]
        public async Task SaveDownloadsTheBackupItStarted()
        {
            // A GUID in "N" format (32 hex digits, no hyphens) gives each run its own empty
            // folder.
            string dossier = Path.Combine(Path.GetTempPath(), "optima-save-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dossier);
            // Save returns the name of the file it wrote into the folder. The file is read as JSON
            // text that has a "Badges" key.
            string nom = await new UploadService().Save(dossier);

            Assert.NotEqual("sauvegarde_20260101_080000_000.json", nom);
            Assert.Contains("\"Badges\"", File.ReadAllText(Path.Combine(dossier, nom)));
        }

        [Fact]
        public async Task UpdateIsUploadedThenReportedInProgress()
        {
            string fichier = Path.GetTempFileName();
            File.WriteAllText(fichier, "update");
            // The file is uploaded under the name client.update. Afterwards the installation model
            // must report IsUpdateProcess.
            Assert.True(await new UploadService().UpdateMAJ(fichier, "client.update"));
            Assert.True(new InstallationService(OptimaEEContext.Api).GetModel().IsUpdateProcess);
        }
    }
}
