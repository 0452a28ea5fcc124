// Stand-in for the access-control server (it commands door controllers and cannot be had here).
// It answers the client's JSON API under /nancy/ and the few plain URLs the client uses, from
// data held in memory (Donnees, loaded from seed.json). Files it is sent or makes (uploads,
// backups) go to its work folder; badge photos are served from the folder "photos" in it.
// It is not the real server: no door controller is ever commanded.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace OptimaServerStandIn
{
    public class ServeurOptima : IDisposable
    {
        private const string Api = "/nancy/";
        private readonly HttpListener listener = new HttpListener();
        private readonly HashSet<string> jetons = new HashSet<string>();
        private readonly HashSet<string> misesAJour = new HashSet<string>();
        private readonly object verrou = new object();
        private DateTime finSauvegarde = DateTime.MinValue;
        private DateTime finMiseAJour = DateTime.MinValue;
        private long tick = 0;

        /// <summary>How long a backup or an update keeps running.</summary>
        public TimeSpan Duree { get; set; } = TimeSpan.FromSeconds(3);
        public Donnees Donnees { get; }
        public string DossierTravail { get; }

        public ServeurOptima(string fichierSeed, string dossierTravail)
        {
            Donnees = JsonConvert.DeserializeObject<Donnees>(File.ReadAllText(fichierSeed));
            DossierTravail = dossierTravail;
            Directory.CreateDirectory(Path.Combine(dossierTravail, "sauvegardes"));
            Directory.CreateDirectory(Path.Combine(dossierTravail, "modeles"));
            Directory.CreateDirectory(Path.Combine(dossierTravail, "photos"));
            foreach (Sauvegarde sauvegarde in Donnees.Sauvegardes)
                EcrireSauvegarde(sauvegarde.Name);
        }

        /// <summary>Listens on 127.0.0.1 only.</summary>
        public void Demarrer(int port)
        {
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext contexte;
                    try { contexte = listener.GetContext(); }
                    catch (Exception) { return; }
                    Task.Run(() => Traiter(contexte));
                }
            });
        }

        public void Dispose()
        {
            if (listener.IsListening) listener.Stop();
            listener.Close();
        }

        private class Reponse
        {
            public int Code = 200;
            public byte[] Corps = new byte[0];
            public string Type = "application/json";
        }

        private static Reponse Json(object valeur) => new Reponse { Corps = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(valeur)) };
        private static Reponse Statut(int code) => new Reponse { Code = code, Type = "text/plain" };

        private void Traiter(HttpListenerContext contexte)
        {
            Reponse reponse;
            try
            {
                byte[] corps;
                using (var memoire = new MemoryStream())
                {
                    contexte.Request.InputStream.CopyTo(memoire);
                    corps = memoire.ToArray();
                }
                lock (verrou)
                    reponse = Router(contexte.Request, corps);
            }
            catch (Exception ex)
            {
                reponse = new Reponse { Code = 500, Type = "text/plain", Corps = Encoding.UTF8.GetBytes(ex.Message) };
            }
            try
            {
                contexte.Response.StatusCode = reponse.Code;
                contexte.Response.ContentType = reponse.Type;
                contexte.Response.ContentLength64 = reponse.Corps.Length;
                contexte.Response.OutputStream.Write(reponse.Corps, 0, reponse.Corps.Length);
                contexte.Response.Close();
            }
            catch (Exception) { }
        }

        private bool EstAutorise(HttpListenerRequest requete)
        {
            string jeton = requete.Headers["Authorization"];
            return !string.IsNullOrEmpty(jeton) && jetons.Contains(jeton);
        }

        private Reponse Router(HttpListenerRequest requete, byte[] corps)
        {
            string chemin = Uri.UnescapeDataString(requete.Url.AbsolutePath);
            string methode = requete.HttpMethod;
            if (chemin == "/upload.php" && methode == "POST")
                return EstAutorise(requete) ? Televerser(requete, corps) : Statut(401);
            if (chemin.StartsWith("/SydaZo/modeles/"))
                return Fichier(Path.Combine(DossierTravail, "modeles", Path.GetFileName(chemin)), "application/octet-stream");
            if (chemin.StartsWith("/SFXNet/photos/"))
                return Fichier(Path.Combine(DossierTravail, "photos", Path.GetFileName(chemin)), "image/jpeg");
            if (chemin.StartsWith("/SFXNet/sauvegardes/"))
                return Fichier(Path.Combine(DossierTravail, "sauvegardes", Path.GetFileName(chemin)), "application/octet-stream");
            if (!chemin.StartsWith(Api)) return Statut(404);

            string route = chemin.Substring(Api.Length).TrimEnd('/');
            string texte = Encoding.UTF8.GetString(corps);
            if (route == "") return new Reponse { Type = "text/plain", Corps = Encoding.UTF8.GetBytes("OK") };
            if (route == "optimaClient/identity/encodEnrol") return Json(ModeleConnexion());
            if (route == "optimaClient/identity" && methode == "POST") return Connecter(JObject.Parse(texte));
            if (route == "optimaClient/identity/UserVerification" && methode == "POST") return Verifier(JObject.Parse(texte));
            if (!EstAutorise(requete)) return Statut(401);

            string[] s = route.Split('/');
            if (s[0] == "optimaClient" && s.Length > 2 && s[1] == "encodEnrol") return Badges(s, texte);
            if (route.StartsWith("optimaClient/resources/badge/") && methode == "DELETE")
                return Json(Donnees.Badges.RemoveAll(b => b.BadgeNumber == long.Parse(s[3])) > 0);
            if (route.StartsWith("optimaClient/printModele")) return Modeles(s, texte);
            if (route == "optimaClient/installation/backup/startBackup") return DemarrerSauvegarde();
            if (route == "optimaClient/installation/backup/list")
                return Json(new { Backups = Donnees.Sauvegardes.Where(x => File.Exists(Path.Combine(DossierTravail, "sauvegardes", x.Name))) });
            if (route.StartsWith("optimaClient/installation/update/startUpdate/"))
            {
                if (!misesAJour.Contains(s[4])) return Statut(404);
                finMiseAJour = DateTime.Now + Duree;
                return Json(true);
            }
            if (s.Length == 4 && s[1] == "main")
                return Json(new { Tick = ++tick, LastEvenementId = int.Parse(s[2]), IsBackupRunning = DateTime.Now < finSauvegarde });
            return Statut(404);
        }

        private Reponse Fichier(string chemin, string type)
        {
            return File.Exists(chemin) ? new Reponse { Corps = File.ReadAllBytes(chemin), Type = type } : Statut(404);
        }

        private object ModeleConnexion()
        {
            return new
            {
                Donnees.Version,
                Donnees.Installation,
                Utilisateurs = Donnees.Utilisateurs.Select(u => new { Value = u.Id.ToString(), Text = u.Nom }),
                Donnees.EnableManualLogin
            };
        }

        private static string Md5(string valeur)
        {
            using (MD5 md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(valeur)).Select(b => b.ToString("x2")));
        }

        private Reponse Session(Utilisateur utilisateur)
        {
            string jeton = Guid.NewGuid().ToString("N");
            jetons.Add(jeton);
            return Json(new { Token = jeton, User = utilisateur.Nom, utilisateur.LibelleProfil, utilisateur.ProfilId, utilisateur.Droits, TwoFactorEnabled = false });
        }

        /// <summary>By name when the client sends one (manual login), else by id.</summary>
        private Reponse Connecter(JObject requete)
        {
            string nom = (string)requete["Utilisateur"];
            int id = (int?)requete["UtilisateurId"] ?? 0;
            Utilisateur utilisateur = Donnees.Utilisateurs.FirstOrDefault(u => string.IsNullOrEmpty(nom) ? u.Id == id : u.Nom == nom);
            if (utilisateur == null || Md5(utilisateur.MotDePasse) != (string)requete["Password"]) return Statut(401);
            if (utilisateur.CodeVerification != null) return Json(new { TwoFactorEnabled = true, Droits = new Droit[0] });
            return Session(utilisateur);
        }

        private Reponse Verifier(JObject requete)
        {
            int id = (int?)requete["UtilisateurId"] ?? 0;
            Utilisateur utilisateur = Donnees.Utilisateurs.FirstOrDefault(u => u.Id == id);
            if (utilisateur == null || utilisateur.CodeVerification == null || utilisateur.CodeVerification != (string)requete["Code"]) return Statut(401);
            return Session(utilisateur);
        }

        private Badge Trouver(long numero) => Donnees.Badges.FirstOrDefault(b => b.BadgeNumber == numero);

        private Reponse Badges(string[] s, string texte)
        {
            switch (s[2])
            {
                case "ChampInfos": return Json(Donnees.ChampInfos);
                case "Groupes": return Json(Donnees.Groupes);
                case "Societes": return Json(Donnees.Societes);
                case "PlageHoraire": return Json(Donnees.PlagesHoraires);
                case "Installation":
                    return Json(new { Donnees.CodeInstallation, Donnees.NombreEmpreinteMax, IsUpdateProcess = DateTime.Now < finMiseAJour });
                case "Badges":
                    if (s.Length == 4)
                    {
                        Badge badge = Trouver(long.Parse(s[3]));
                        return badge == null ? Statut(500) : Json(badge);
                    }
                    return Json(Page(JObject.Parse(texte)));
                case "AddBadges":
                    {
                        var nouveaux = JObject.Parse(texte)["Badges"].Select(b => new Badge
                        {
                            BadgeNumber = (long)b["NumeroBadge"],
                            GroupeId = (int)b["GroupeId"],
                            SocieteIds = b["SocieteIds"].ToObject<List<int>>() ?? new List<int>()
                        }).ToList();
                        if (nouveaux.Any(n => Trouver(n.BadgeNumber) != null)) return Json(false);
                        Donnees.Badges.AddRange(nouveaux);
                        return Json(true);
                    }
                case "UpdateBadge":
                    {
                        Badge recu = JsonConvert.DeserializeObject<Badge>(texte);
                        int index = Donnees.Badges.FindIndex(b => b.BadgeNumber == recu.BadgeNumber);
                        if (index < 0) return Json(false);
                        foreach (var empreinte in Donnees.Badges[index].Empreintes) recu.Empreintes[empreinte.Key] = empreinte.Value;
                        Donnees.Badges[index] = recu;
                        return Json(true);
                    }
                case "ChangedBadgeId":
                    {
                        JObject requete = JObject.Parse(texte);
                        Badge badge = Trouver((long)requete["BadgeNumberOld"]);
                        long nouveau = (long)requete["BadgeNumberNew"];
                        if (badge == null || Trouver(nouveau) != null) return Json(false);
                        badge.BadgeNumber = nouveau;
                        return Json(true);
                    }
                case "UpdateNumeroSerieBadge":
                    {
                        JObject requete = JObject.Parse(texte);
                        Badge badge = Trouver((long)requete["NumeroBadge"]);
                        if (badge == null) return Json(false);
                        badge.SerialNumber = (long)requete["NumeroSerie"];
                        return Json(true);
                    }
                case "AddFingerPrint":
                    {
                        JObject requete = JObject.Parse(texte);
                        Badge badge = Trouver((long)requete["NumeroBadge"]);
                        int doigt = (int)requete["DoigtId"];
                        if (badge == null || doigt == 0) return Json(false);
                        if (badge.doigtEmpreinte1 == null || badge.doigtEmpreinte1 == 0 || badge.doigtEmpreinte1 == doigt) badge.doigtEmpreinte1 = doigt;
                        else if (badge.doigtEmpreinte2 == null || badge.doigtEmpreinte2 == 0 || badge.doigtEmpreinte2 == doigt) badge.doigtEmpreinte2 = doigt;
                        else return Json(false);
                        badge.Empreintes[doigt] = (string)requete["Empreinte"];
                        return Json(true);
                    }
                case "DeleteFingerPrint":
                    {
                        Badge badge = Trouver(long.Parse(s[3]));
                        int doigt = int.Parse(s[5]);
                        if (badge == null) return Statut(404);
                        if (badge.doigtEmpreinte1 == doigt) badge.doigtEmpreinte1 = null;
                        if (badge.doigtEmpreinte2 == doigt) badge.doigtEmpreinte2 = null;
                        badge.Empreintes.Remove(doigt);
                        return Json(true);
                    }
            }
            return Statut(404);
        }

        /// <summary>Term filters number, name and first name; SortBy "nom","prenom" or "numeroBadge".</summary>
        private object Page(JObject pagination)
        {
            string terme = ((string)pagination["Term"] ?? "").ToLowerInvariant();
            int page = Math.Max(1, (int?)pagination["Page"] ?? 1);
            int parPage = Math.Max(1, (int?)pagination["RowsPerPage"] ?? 50);
            var tri = pagination["SortBy"]?.ToObject<string[]>() ?? new string[0];
            IEnumerable<Badge> liste = Donnees.Badges.Where(b => terme == ""
                || b.BadgeNumber.ToString().Contains(terme)
                || (b.Name ?? "").ToLowerInvariant().Contains(terme)
                || (b.Surname ?? "").ToLowerInvariant().Contains(terme));
            liste = tri.FirstOrDefault() == "numeroBadge"
                ? liste.OrderBy(b => b.BadgeNumber)
                : liste.OrderBy(b => b.Name ?? "", StringComparer.OrdinalIgnoreCase).ThenBy(b => b.Surname ?? "", StringComparer.OrdinalIgnoreCase).ThenBy(b => b.BadgeNumber);
            var toutes = liste.ToList();
            return new
            {
                Result = toutes.Skip((page - 1) * parPage).Take(parPage),
                TotalCount = toutes.Count,
                PageCount = (toutes.Count + parPage - 1) / parPage
            };
        }

        private Reponse Modeles(string[] s, string texte)
        {
            if (s.Length == 2) return Json(Donnees.Modeles);
            switch (s[2])
            {
                case "Upload":
                    {
                        string fichier = "modele_" + Guid.NewGuid().ToString("N") + ".xml";
                        Donnees.FichiersModeles[fichier] = (string)JObject.Parse(texte)["Data"];
                        return Json(new { Data = fichier });
                    }
                case "AddOrUpdateModele":
                    {
                        PrintModel modele = JsonConvert.DeserializeObject<PrintModel>(texte);
                        if (modele.ModeleId == 0)
                            modele.ModeleId = Donnees.Modeles.Select(m => m.ModeleId).DefaultIfEmpty(0).Max() + 1;
                        Donnees.Modeles.RemoveAll(m => m.ModeleId == modele.ModeleId);
                        Donnees.Modeles.Add(modele);
                        return Json(true);
                    }
                case "DeleteModele":
                    {
                        PrintModel modele = JsonConvert.DeserializeObject<PrintModel>(texte);
                        return Json(Donnees.Modeles.RemoveAll(m => m.ModeleId == modele.ModeleId) > 0);
                    }
                default:
                    string xml;
                    return Donnees.FichiersModeles.TryGetValue(s[2], out xml) ? Json(new { Data = xml }) : Statut(500);
            }
        }

        /// <summary>The backup file is written when the run ends, so the list shows it only then.</summary>
        private Reponse DemarrerSauvegarde()
        {
            DateTime debut = DateTime.Now;
            finSauvegarde = debut + Duree;
            string nom = "sauvegarde_" + debut.ToString("yyyyMMdd_HHmmss_fff") + ".json";
            Donnees.Sauvegardes.Add(new Sauvegarde { Name = nom, CreatedDate = debut });
            Task.Delay(Duree).ContinueWith(t => { lock (verrou) EcrireSauvegarde(nom); });
            return Json(true);
        }

        private void EcrireSauvegarde(string nom)
        {
            File.WriteAllText(Path.Combine(DossierTravail, "sauvegardes", nom), JsonConvert.SerializeObject(Donnees));
        }

        /// <summary>multipart/form-data: Filedata, type ("modele" or "update"), name, extensionFichier.</summary>
        private Reponse Televerser(HttpListenerRequest requete, byte[] corps)
        {
            var champs = LireFormulaire(requete.ContentType, corps);
            string type, nom;
            byte[] fichier;
            if (!champs.TryGetValue("Filedata", out fichier) || !champs.ContainsKey("type") || !champs.ContainsKey("name")) return Statut(400);
            type = Encoding.UTF8.GetString(champs["type"]);
            nom = Path.GetFileName(Encoding.UTF8.GetString(champs["name"]));
            if (type == "modele")
                File.WriteAllBytes(Path.Combine(DossierTravail, "modeles", nom), fichier);
            else if (type == "update")
                misesAJour.Add(nom);
            else
                return Statut(400);
            return new Reponse { Type = "text/plain", Corps = Encoding.UTF8.GetBytes("OK") };
        }

        private static Dictionary<string, byte[]> LireFormulaire(string typeContenu, byte[] corps)
        {
            var champs = new Dictionary<string, byte[]>();
            string limite = typeContenu.Split(';').Select(p => p.Trim()).First(p => p.StartsWith("boundary=")).Substring(9).Trim('"');
            Encoding octets = Encoding.GetEncoding("ISO-8859-1");
            string texte = octets.GetString(corps);
            foreach (string partie in texte.Split(new[] { "--" + limite }, StringSplitOptions.None))
            {
                int separation = partie.IndexOf("\r\n\r\n");
                if (separation < 0) continue;
                string entetes = partie.Substring(0, separation);
                int debutNom = entetes.IndexOf("name=");
                if (debutNom < 0) continue;
                string nom = entetes.Substring(debutNom + 5).Split(';', '\r')[0].Trim('"');
                string valeur = partie.Substring(separation + 4);
                if (valeur.EndsWith("\r\n")) valeur = valeur.Substring(0, valeur.Length - 2);
                champs[nom] = octets.GetBytes(valeur);
            }
            return champs;
        }
    }
}
