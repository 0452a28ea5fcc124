/*
 * Covers the connection side: checking the host, with and without plain HTTP allowed; reading
 * config.ini; the list of users shown for login; logins that do or do not grant the modification
 * right; a refused password; and a two-factor login. Some tests change config.ini on the shared
 * fixture. They put it back in a finally block so later tests in the "server" collection still see
 * the original settings.
 */
using System.IO;
using System.Net;
using OPTIMA_EE;
using OPTIMA_EE.Model;
using OPTIMA_EE.Service;
using PRIDETRO;
using Xunit;

namespace OptimaEE.Tests
{
    [Collection("server")]
    public class ConnectionTests
    {
        private readonly ServerFixture fixture;
        private readonly LoginService login = new LoginService(OptimaEEContext.Api);

        public ConnectionTests(ServerFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void HostCheckFallsBackToHttpOnlyWhenAllowedAndRefusesAnUnreachableHost()
        {
            // The fixture's server is reached over plain http. Port 1 on the local machine has
            // nothing listening, so the check fails with a WebException.
            Assert.Equal("http://", fixture.Scheme);
            Assert.Throws<WebException>(() => new OptimaApiService().InitializeHost("127.0.0.1:1"));

            // With autoriserHttp at "0", the same host that works in the fixture is refused,
            // because it only answers over http. The finally block sets the key back to "1" even
            // if the assertion fails.
            Tools.UpdateConfigByKey("autoriserHttp", "0");
            try
            {
                Assert.Throws<WebException>(() => new OptimaApiService().InitializeHost(OptimaEEContext.Host));
            }
            finally
            {
                Tools.UpdateConfigByKey("autoriserHttp", "1");
            }
        }

        [Fact]
        public void ConfigSkipsLinesWithoutEquals()
        {
            string fichier = fixture.Config + "config.ini";
            string avant = File.ReadAllText(fichier);
            // Appends a line without '=' ("note") before bits16=FF. Reading the key proves the
            // bare line is skipped. The hex reader turns FF into 255.
            File.WriteAllText(fichier, avant + "\nnote\nbits16=FF\n");
            try
            {
                Assert.Equal("FF", Tools.GetConfigByKey("bits16"));
                Assert.Equal(255, Tools.getConfigHexaByKey("bits16"));
            }
            finally
            {
                File.WriteAllText(fichier, avant);
            }
        }

        [Fact]
        public void LoginSetsTheTokenAndTheModificationRight()
        {
            LoginModel modele = login.GetLoginModel();
            Assert.Contains(modele.Utilisateurs, u => u.Text == "admin");

            // Login takes a user id, a password and a culture name. User 2 ("operateur") gets no
            // modification right, while user 1 ("admin") gets it along with profile 1, and the
            // login leaves a token on the shared Api.
            Utilisateur operateur = login.Login(2, "operateur", "en_US");
            Assert.False(operateur.ADroitModification);
            Utilisateur admin = login.Login(1, "admin", "fr_FR");
            Assert.True(admin.ADroitModification);
            Assert.Equal(1, admin.ProfilId);
            Assert.NotEmpty(OptimaEEContext.Api.GetAuthorizationToken());
        }

        [Fact]
        public void WrongPasswordIsAnUnauthorizedWebException()
        {
            // A wrong password surfaces as a WebException whose HttpWebResponse carries 401
            // Unauthorized.
            var ex = Assert.Throws<WebException>(() => login.Login(1, "wrong", "fr_FR"));
            Assert.Equal(HttpStatusCode.Unauthorized, ((HttpWebResponse)ex.Response).StatusCode);
        }

        [Fact]
        public void TwoFactorUserNeedsTheRightCode()
        {
            // User 3's password alone raises TwoFactorVerificationException. UserVerification then
            // refuses code 000000 with a WebException and accepts 246810, returning the user with
            // the modification right.
            Assert.Throws<TwoFactorVerificationException>(() => login.Login(3, "securite", "fr_FR"));
            Assert.Throws<WebException>(() => login.UserVerification(3, "000000", "fr_FR"));
            Utilisateur utilisateur = login.UserVerification(3, "246810", "fr_FR");
            Assert.Equal("securite", utilisateur.Name);
            Assert.True(utilisateur.ADroitModification);
        }
    }
}
