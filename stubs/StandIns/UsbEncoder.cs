// Stand-in for the USB card encoder's driver library (a device that cannot be had here).
// Demarrer reports the encoder connected and starts watching the file "encodeur-carte.txt" in
// the working folder: writing a serial number (decimal) into it presents that card, which is
// reported through onLectureCarte and kept in NumeroSerie. Deleting the file stands for the card
// taken away and reports AttenteCarte through onChangementEtat; the next card presented reports
// Connecte again before it is read. EnvoyerCommande asks onEcritureCarte whether the card may be
// written and, when it may, reports progress up to 100 then Fini.
// Nothing is written to any card.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace EncodeurUSB
{
    public class CommandeEncodage
    {
        public enum TypeCommande : byte
        {
            DesaffecterBadge,
            RafraichirHolodata,
            Initialisation,
            Encoder
        }

        public TypeCommande Commande { get; set; }
        public long NumeroBadge { get; set; }
        public int CodeInstallation { get; set; }
        public bool IsSecteureCarteSansDroits { get; set; }
        public int DebutSecteureCarteSansDroits { get; set; }
        public bool IsLSB { get; set; }
        public byte[] Empreinte1 { get; set; }
        public byte[] Empreinte2 { get; set; }
        public bool EstEmpreinteAlarme { get; set; }
        public bool EstBadgeAEnroler { get; set; }
    }

    public class Encodeur
    {
        /// <summary>The screens name the same states differently; each group is one value.</summary>
        public enum Etat : byte
        {
            Deconnecte = 0, Déconnecté = 0,
            Connecte = 1, Visualisation = 1, Actif = 1,
            ApprentissageBadge = 2, Apprentissage = 2, AppelAction = 2,
            EnAttenteBadge = 3, AttenteCarte = 3,
            EnAttenteEloignementBadge = 4, AttentRetraitCarte = 4, AttenteRetrait = 4
        }

        public enum EtatEncodage : byte
        {
            EnCours,
            EnCoursEcritureBadge,
            Fini,
            EchecLectureBloc,
            EchecEcritureBloc,
            EchecEcritureSecteur
        }

        public delegate void ChangementEtatHandler(Etat etat);
        public delegate void ChangementEtatEncodageHandler(EtatEncodage etat, int indexBloc);
        public delegate void ChangementProgressionEncodageHandler(int progression);
        public delegate bool EcritureCarteHandler(long numeroSerie, CommandeEncodage.TypeCommande typeCommande);
        public delegate void LectureCarteHandler(long numeroSerie);

        public event ChangementEtatHandler onChangementEtat;
        public event ChangementEtatEncodageHandler onChangementEtatEncodage;
        public event ChangementProgressionEncodageHandler onChangementProgressionEncodage;
        public event EcritureCarteHandler onEcritureCarte;
        public event LectureCarteHandler onLectureCarte;

        public const string FichierCarte = "encodeur-carte.txt";

        private FileSystemWatcher watcher;
        private bool carteRetirée;

        public long NumeroSerie { get; private set; }

        public void Demarrer()
        {
            string dossier = Directory.GetCurrentDirectory();
            watcher = new FileSystemWatcher(dossier, FichierCarte) { NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.FileName };
            watcher.Changed += (s, e) => PresenterCarte(e.FullPath);
            watcher.Created += (s, e) => PresenterCarte(e.FullPath);
            watcher.Deleted += (s, e) => { carteRetirée = true; onChangementEtat?.Invoke(Etat.AttenteCarte); };
            watcher.EnableRaisingEvents = true;
            onChangementEtat?.Invoke(Etat.Connecte);
        }

        public void Arreter()
        {
            if (watcher != null) watcher.Dispose();
            watcher = null;
            onChangementEtat?.Invoke(Etat.Deconnecte);
        }

        private void PresenterCarte(string chemin)
        {
            long numero;
            string texte;
            try { texte = File.ReadAllText(chemin).Trim(); }
            catch (IOException) { return; }
            if (!long.TryParse(texte, out numero)) return;
            if (carteRetirée)
            {
                carteRetirée = false;
                onChangementEtat?.Invoke(Etat.Connecte);
            }
            NumeroSerie = numero;
            onLectureCarte?.Invoke(numero);
        }

        public void EnvoyerCommande(CommandeEncodage commande)
        {
            Task.Run(() =>
            {
                var autorisation = onEcritureCarte;
                if (autorisation != null && !autorisation(NumeroSerie, commande.Commande)) return;
                onChangementEtatEncodage?.Invoke(EtatEncodage.EnCours, 0);
                for (int progression = 25; progression <= 100; progression += 25)
                {
                    Thread.Sleep(50);
                    onChangementProgressionEncodage?.Invoke(progression);
                }
                onChangementEtatEncodage?.Invoke(EtatEncodage.Fini, 0);
            });
        }
    }
}
