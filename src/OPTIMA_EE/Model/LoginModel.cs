/*
 * Data for the login exchange. LoginModel feeds the login screen with the version, the
 * installation and the user list. LoginService posts LoginRequest and UserVerificationRequest,
 * then reads the token and rights back from LoginResponse.
 */
using System;
using System.Collections.Generic;


namespace OPTIMA_EE.Model
{
    public class LoginModel
    {
        public string Version { get; set; }
        public string Installation { get; set; }
        public List<SelectItem>  Utilisateurs { get; set; }
        public bool EnableManualLogin { get; set; }
    }

    public class LoginRequest
    {
        public int UtilisateurId { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// LoginService sends only the part before the first underscore, so "fr_FR" becomes "fr".
        /// </summary>
        public string Locale { get; set; }
        public string Utilisateur { get; set; }
    }

    public class UserVerificationRequest
    {
        public int UtilisateurId { get; set; }
        public string Code { get; set; }
        public string Locale { get; set; }
    }
    public class LoginResponse
    {
        public string Token { get; set; }
        public string User { get; set; }
        public string LibelleProfil { get; set; }
        public int ProfilId { get; set; }
        public List<UtilisateurDroit> Droits { get; set; }
        /// <summary>
        /// When true, LoginService.Login throws TwoFactorVerificationException and does not keep
        /// Token.
        /// </summary>
        public bool TwoFactorEnabled { get; set; }
        public class UtilisateurDroit
        {
            public int Id { get; set; }
            /// <summary>
            /// Compared with 2 or more by LoginService to grant edit rights.
            /// </summary>
            public int Niveau { get; set; }
        }
    }
    public class SelectItem
    {
        public string Value { get; set; }
        public string Text { get; set; }
    }
}
