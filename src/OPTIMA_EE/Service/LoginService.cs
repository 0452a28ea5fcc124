/*
 * Logs a user in against the server and turns the response into an Utilisateur. Login posts the
 * user id, the password passed through Tools.StringToMd5 and the language. If two-factor is
 * enabled, Login throws, and the caller then sends the code through UserVerification. Both
 * successful paths store the returned token in the shared OptimaApiService, which sends it with
 * every later request.
 */
using OPTIMA_EE.Model;
using Newtonsoft.Json;
using PRIDETRO;
using System.Linq;

namespace OPTIMA_EE.Service
{
    public class LoginService
    {
        /// <summary>
        /// Right id looked up in LoginResponse.Droits; edit rights need this id at level 2 or
        /// higher.
        /// </summary>
        private const int DroitModificationInterfaceEncodage = 3;

        private readonly OptimaApiService _api;

        public LoginService(OptimaApiService api)
        {
            _api = api;
        }

        internal LoginModel GetLoginModel()
        {
            return _api.Get<LoginModel>("optimaClient/identity/encodEnrol");
        }

        internal Utilisateur Login(int userId, string password, string locale, string utilisateur = null)
        {
            // The locale "fr_FR" is sent as "fr", and an empty or null user name is sent as null.
            var request = new LoginRequest
            {
                Locale = locale.Split('_')[0],
                UtilisateurId = userId,
                Password = Tools.StringToMd5(password),
                Utilisateur = string.IsNullOrEmpty(utilisateur)? null: utilisateur
            };
            var user = _api.Post<LoginResponse>("optimaClient/identity", request);
            // The token is not stored on this path, so requests keep the previous token until
            // UserVerification succeeds.
            if (user.TwoFactorEnabled)
            {
                throw new TwoFactorVerificationException();
            }

            _api.SetAuthorizationToken(user.Token);

            return new Utilisateur
            {
                Name = user.User,
                ProfilId = user.ProfilId,
                ADroitModification = user.Droits.Any(x => x.Id == DroitModificationInterfaceEncodage && x.Niveau >= 2),
            };
        }

        internal Utilisateur UserVerification(int userId, string code, string locale)
        {
            var request = new UserVerificationRequest
            {
                UtilisateurId = userId,
                Code = code,
                Locale = locale.Split('_')[0]
            };

            // TwoFactorEnabled is not checked here; the returned token is stored directly.
            var user = _api.Post<LoginResponse>("optimaClient/identity/UserVerification", request);

            _api.SetAuthorizationToken(user.Token);

            return new Utilisateur
            {
                Name = user.User,
                ProfilId = user.ProfilId,
                ADroitModification = user.Droits.Any(x => x.Id == DroitModificationInterfaceEncodage && x.Niveau >= 2),
            };
        }
    }
}
