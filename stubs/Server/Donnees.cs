// Stand-in for the access-control server (it commands door controllers and cannot be had here):
// the data it keeps, in memory, loaded from seed.json. Field names follow the JSON that the
// client's classes in src/OPTIMA_EE/Model read and write.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace OptimaServerStandIn
{
    public class Droit
    {
        public int Id { get; set; }
        public int Niveau { get; set; }
    }

    public class Utilisateur
    {
        public int Id { get; set; }
        public string Nom { get; set; }
        public string MotDePasse { get; set; }
        public int ProfilId { get; set; }
        public string LibelleProfil { get; set; }
        public List<Droit> Droits { get; set; } = new List<Droit>();
        /// <summary>Two-factor code; null when the user has no second step.</summary>
        public string CodeVerification { get; set; }
    }

    public class ChampValeur
    {
        public int ChampId { get; set; }
        public string Valeur { get; set; }
    }

    public class Badge
    {
        public long BadgeNumber { get; set; }
        public string Name { get; set; }
        public string Surname { get; set; }
        public int? doigtEmpreinte1 { get; set; }
        public int? doigtEmpreinte2 { get; set; }
        public long SerialNumber { get; set; }
        public int GroupeId { get; set; }
        public int StatusId { get; set; }
        public DateTime DateDebutValidite { get; set; }
        public DateTime DateFinValidite { get; set; }
        public List<int> SocieteIds { get; set; } = new List<int>();
        public List<ChampValeur> ChampInfoBadge { get; set; } = new List<ChampValeur>();
        /// <summary>Templates received, by finger id, as the comma-separated bytes sent.</summary>
        [JsonIgnore]
        public Dictionary<int, string> Empreintes { get; } = new Dictionary<int, string>();
    }

    public class PrintModel
    {
        public int ModeleId { get; set; }
        public int Orientation { get; set; }
        public string Libelle { get; set; }
        public string Fichier { get; set; }
        public List<int> SocieteIds { get; set; } = new List<int>();
    }

    public class Sauvegarde
    {
        public string Name { get; set; }
        public DateTime CreatedDate { get; set; }
    }

    public class Donnees
    {
        public string Version { get; set; }
        public string Installation { get; set; }
        public bool EnableManualLogin { get; set; }
        public int CodeInstallation { get; set; }
        public int NombreEmpreinteMax { get; set; }
        public List<Utilisateur> Utilisateurs { get; set; } = new List<Utilisateur>();
        public List<Dictionary<string, object>> Societes { get; set; } = new List<Dictionary<string, object>>();
        public List<Dictionary<string, object>> Groupes { get; set; } = new List<Dictionary<string, object>>();
        public List<Dictionary<string, object>> PlagesHoraires { get; set; } = new List<Dictionary<string, object>>();
        public List<Dictionary<string, object>> ChampInfos { get; set; } = new List<Dictionary<string, object>>();
        public List<Badge> Badges { get; set; } = new List<Badge>();
        public List<PrintModel> Modeles { get; set; } = new List<PrintModel>();
        /// <summary>Print-model XML by the file name it is stored under.</summary>
        public Dictionary<string, string> FichiersModeles { get; set; } = new Dictionary<string, string>();
        public List<Sauvegarde> Sauvegardes { get; set; } = new List<Sauvegarde>();
    }
}
