/*
 * Lets an operator collect badge serial numbers read by a USB encoder, tick the ones to keep, and
 * register them on the server for the chosen companies and group. Window_Loaded fetches companies,
 * groups and time slots from BadgeService. Each company check box then re-filters the group and
 * slot lists and re-evaluates the OK button. The host feeds the window through LireCarte for each
 * card read and through GérerEtatEncodeur for encoder state changes. OK sends one add request per
 * ticked badge and closes with DialogResult true. A badge that already exists is passed back
 * through the EditBadge event instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Management;
using System.IO.Ports;
using System.Windows.Input;
using OPTIMA_EE.Model;
using OPTIMA_EE;
using EncodeurUSB;
using System.Data;
using System.Media;
using System.Windows.Threading;
using OPTIMA_EE.Service;

namespace PRIDETRO
{
    /// <summary>
    /// Logique d'interaction pour FormLearnBadges.xaml
    /// </summary>
    public partial class FormLearnBadges : Window
    {
        private readonly BadgeService _badgeService = new BadgeService(OptimaEEContext.Api);
        private List<Groupe> groupes;
        private List<Societe> sociétés;
        private List<Badge> badges;
        private List<Badge> badgesDeLaListe;
        private List<PlageHoraire> plages;
        private Groupe groupeAucunGroupe;
        private PlageHoraire plageAccèsPermanent;
        private PlageHoraire plageDuGroupe;
        /// <summary>
        /// Numeric encoder state kept as text; GérerEtatEncodeur parses it as an int and casts it
        /// to Encodeur.Etat.
        /// </summary>
        private string etatEncodeur = "0";
        /// <summary>
        /// Last serial accepted by LireCarte, after masking; a read equal to it is dropped, and the
        /// AttenteCarte state resets it to 0.
        /// </summary>
        private long oldNumeroSerie = 0;
        /// <summary>
        /// Set while the "already exists" question is open, so a second read of a known badge shows
        /// no second dialog.
        /// </summary>
        private bool HasMessageBox = false;
        public delegate void EditBadgeEventHandler(Badge badge);
        /// <summary>
        /// Raised when the user chooses to edit a badge that the server already knows.
        /// </summary>
        public event EditBadgeEventHandler EditBadge;
        
        public FormLearnBadges(string etatEncodeur)
        {
            InitializeComponent();
            this.etatEncodeur = etatEncodeur;
        }

        public List<Badge> Badges
        {
            set
            {
                badges = value;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Translation runs first; the fixed entries built below take their captions from
                // label contents at that moment.
                new Translate(this, Tools.GetConfigByKey("langue"));                

                sociétés = _badgeService.GetSociétés();
                listBoxSociétés.ItemsSource = sociétés;
                listBoxSociétés.SelectedValuePath = "SocieteId";
                
                 // Entry with id 0 that FiltrerGroupesParSociété puts at the head of every
                 // filtered group list.
                 groupeAucunGroupe = new Groupe();
                groupeAucunGroupe.GroupeId = 0;
                groupeAucunGroupe.Libelle = labelNonDefini.Content.ToString();
                groupes = new List<Groupe>();
                groupes.Add(groupeAucunGroupe);
                groupes.AddRange(_badgeService.GetGroupes());

                plages = new List<PlageHoraire>();
                plages.AddRange(_badgeService.GetPlagesHorairesUtilisateurs());
                // The two fixed access entries head the slot list; their negative indexes are
                // never those of a server slot.
                plageAccèsPermanent = new PlageHoraire();
                plageAccèsPermanent.IndexPlage = -1;
                plageAccèsPermanent.Libelle = labelAccesPermanent.Content.ToString();
                plageDuGroupe = new PlageHoraire();
                plageDuGroupe.IndexPlage = -2;
                plageDuGroupe.Libelle = labelPlageGroupe.Content.ToString();

                badgesDeLaListe = new List<Badge>();

                // Runs after all lists and fixed entries exist, since the filters and the
                // OK-button check read them.
                FiltrerGroupesParSociété();
                FiltrerPlagesParSociété();
                GérerBoutonOK();
                GérerEtatEncodeur("etat", etatEncodeur);
            }
            catch (Exception ex)
            {
                TraceErreur.TracerErreur(ex);
            }
        }

        //***********************************************************************
        private void FiltrerGroupesParSociété()
        {
            try
            {
                // Remembered so the same group can be selected again after the list is rebuilt.
                Groupe groupeSélectionné = comboBoxGroupes.SelectedItem as Groupe;
                List<Groupe> groupesFiltrés = new List<Groupe>();
                // A group is kept when its SocieteId equals the id of any ticked company; with no
                // company ticked, only the "no group" entry remains.
                foreach (Societe sociétéSélectionnée in sociétés)
                {
                    foreach (Groupe groupe in groupes)
                    {
                        if (sociétéSélectionnée.EstSélectionnée)
                        {
                            if (groupe.SocieteId == sociétéSélectionnée.SocieteId) groupesFiltrés.Add(groupe);
                        }
                    }
                }
                groupesFiltrés.Insert(0, groupeAucunGroupe);
                comboBoxGroupes.ItemsSource = null;
                comboBoxGroupes.ItemsSource = groupesFiltrés;
                comboBoxGroupes.DisplayMemberPath = "Libelle";
                comboBoxGroupes.SelectedValuePath = "GroupeId";
                // Keeps the previous selection if a group with the same id survived the filter;
                // otherwise index 0, the "no group" entry, is selected.
                if (groupeSélectionné != null)
                {
                    if (groupesFiltrés.Where(g => g.GroupeId == groupeSélectionné.GroupeId).ToList().Count > 0)
                        comboBoxGroupes.SelectedItem = groupeSélectionné;
                    else comboBoxGroupes.SelectedIndex = 0;
                }
                else comboBoxGroupes.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                TraceErreur.TracerErreur(ex);
            }
        }

        //***********************************************************************
        private void FiltrerPlagesParSociété()
        {
            try
            {
                PlageHoraire plageSélectionnée = comboBoxPlagesAcces.SelectedItem as PlageHoraire;
                List<PlageHoraire> plagesFiltrées = new List<PlageHoraire>();
                // The two fixed entries always come first, so index 0 is permanent access.
                plagesFiltrées.Add(plageAccèsPermanent);
                plagesFiltrées.Add(plageDuGroupe);
                foreach (Societe sociétéSélectionnée in sociétés)
                {
                    foreach (PlageHoraire plage in plages)
                    {
                        if (sociétéSélectionnée.EstSélectionnée)
                        {
                            // A slot can belong to several companies; the Contains check keeps it
                            // from appearing once per ticked company.
                            if (plage.SociétésId.Contains(sociétéSélectionnée.SocieteId) && !plagesFiltrées.Contains(plage)) plagesFiltrées.Add(plage);
                        }
                    }
                }
                comboBoxPlagesAcces.ItemsSource = null;
                comboBoxPlagesAcces.ItemsSource = plagesFiltrées;
                comboBoxPlagesAcces.DisplayMemberPath = "Libelle";
                comboBoxPlagesAcces.SelectedValuePath = "IndexPlage";
                // Same id-based restore as for groups; the fallback is index 0, permanent access.
                if (plageSélectionnée != null)
                {
                    if (plagesFiltrées.Where(p => p.IndexPlage == plageSélectionnée.IndexPlage).ToList().Count > 0)
                        comboBoxPlagesAcces.SelectedItem = plageSélectionnée;
                    else comboBoxPlagesAcces.SelectedIndex = 0;
                }
                else comboBoxPlagesAcces.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                TraceErreur.TracerErreur(ex);
            }
        }

        //***********************************************************************
        public void LireCarte(long numeroSerie)
        {
            long? maskBits;

            if (comboBoxFormat.SelectedIndex == 0) // 16 bits
            {
                maskBits = Tools.getConfigHexaByKey("bits16");
                numeroSerie = numeroSerie & (maskBits.HasValue ? maskBits.Value : 0xFFFF);
            }
            else if (comboBoxFormat.SelectedIndex == 1) // 24 bits
            {
                maskBits = Tools.getConfigHexaByKey("bits24");
                numeroSerie = numeroSerie & (maskBits.HasValue ? maskBits.Value : 0xFFFFFF);
            }
            else if (comboBoxFormat.SelectedIndex == 2) // 26 bits
            {
                maskBits = Tools.getConfigHexaByKey("bits26");
                numeroSerie = (numeroSerie / 2) & (maskBits.HasValue ? maskBits.Value : 0x3FFFFFF);
            }

            // On gère une capture parasite lorsqu'on approche plusieurs fois un badge
            if (oldNumeroSerie == numeroSerie) return;
            oldNumeroSerie = numeroSerie;

            // Est-ce nouveau badge pour la liste courante?
            if (!badgesDeLaListe.Any(b => b.BadgeNumber == numeroSerie))
            {
                // Est-ce badge existe déjà ?
                Badge badge = _badgeService.GetBadgeByNumero(numeroSerie);
                if (badge == null)
                {
                    Badge nouveauBadge = new Badge();
                    nouveauBadge.BadgeNumber = numeroSerie;
                    badgesDeLaListe.Add(nouveauBadge);
                    // Reset to null so the list box rebinds to the grown list.
                    listBoxBadges.ItemsSource = null;
                    listBoxBadges.ItemsSource = badgesDeLaListe;
                    listBoxBadges.SelectedValuePath = "BadgeNumber";
                }
                else
                {
                    if (HasMessageBox) return;
                    HasMessageBox = true;
                    if (MessageBox.Show(string.Format(labelMessageEdition.Content.ToString(), numeroSerie), labelInfo.Content.ToString(), MessageBoxButton.YesNo, MessageBoxImage.Question)
                        == MessageBoxResult.Yes)
                    {
                        // Only a Yes answer hands the badge to EditBadge; the window stays open
                        // either way.
                        EditBadge(badge);
                    }
                    HasMessageBox = false;
                }
            }
        }

        public void GérerEtatEncodeur(string control, string value)
        {
            // Only the "etat" control is handled; any other value of control changes nothing.
            if (control == "etat")
            {
                // A state that matches none of the cases leaves the label and border as they were.
                switch ((Encodeur.Etat)(byte)int.Parse(value))
                {
                    case Encodeur.Etat.Actif:
                        labelEtat.Content = labelEncodeurConnecté.Content;
                        groupeBoxEtat.BorderBrush = (Brush)new BrushConverter().ConvertFrom("#FF8DC63F");
                        break;
                    case Encodeur.Etat.Déconnecté:
                        labelEtat.Content = labelEncodeurDeconnecté.Content;
                        groupeBoxEtat.BorderBrush = (Brush)new BrushConverter().ConvertFrom("#FFEA3737");
                        break;
                    // This state and AttenteRetrait change only the text, so the border keeps the
                    // brush of the last connect or disconnect state.
                    case Encodeur.Etat.AppelAction:
                        labelEtat.Content = labelApprentissageBadge.Content;
                        break;
                    case Encodeur.Etat.AttenteCarte:
                        labelEtat.Content = labelAttenteCarte.Content;
                        oldNumeroSerie = 0;
                        break;
                    case Encodeur.Etat.AttenteRetrait:
                        labelEtat.Content = labelAttenteRetrait.Content;
                        break;
                }
                // The label text takes the border's current brush, whichever state set it.
                labelEtat.Foreground = groupeBoxEtat.BorderBrush;
            }
        }

        //***********************************************************************
        private void checkBoxSociété_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            // The company is found by its label matching the check box text, so labels are
            // expected to be unique.
            Societe s = sociétés.SingleOrDefault(soc => soc.Libelle == cb.Content.ToString());
            s.EstSélectionnée = cb.IsChecked.Value;
            FiltrerGroupesParSociété();
            FiltrerPlagesParSociété();
            GérerBoutonOK();
        }

        //***********************************************************************
        private void checkBoxSociété_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            Societe s = sociétés.SingleOrDefault(soc => soc.Libelle == cb.Content.ToString());
            s.EstSélectionnée = cb.IsChecked.Value;
            FiltrerGroupesParSociété();
            FiltrerPlagesParSociété();
            GérerBoutonOK();
        }

        //***********************************************************************
        private void checkBoxBadge_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            // The check box text is the badge number and is parsed back to find the badge in the
            // pending list.
            Badge b = badgesDeLaListe.SingleOrDefault(bdg => bdg.BadgeNumber == long.Parse(cb.Content.ToString()));
            b.EstSélectionné = cb.IsChecked.Value;            
            GérerBoutonOK();
        }

        //***********************************************************************
        private void checkBoxBadge_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            Badge b = badgesDeLaListe.SingleOrDefault(bdg => bdg.BadgeNumber == long.Parse(cb.Content.ToString()));
            b.EstSélectionné = cb.IsChecked.Value;
            GérerBoutonOK();
        }

        private void checkBoxBadge_Loaded(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            Badge b = badgesDeLaListe.SingleOrDefault(bdg => bdg.BadgeNumber == long.Parse(cb.Content.ToString()));
            // Restores the tick when the list box recreates its item containers after the list is
            // rebound.
            cb.IsChecked = b.EstSélectionné;
        }

        //***********************************************************************
        private void GérerBoutonOK()
        {
            // OK is enabled only when at least one pending badge and at least one company are
            // ticked; when it is disabled, it is drawn at half opacity.
            buttonOk.IsEnabled = badgesDeLaListe.Where(b => b.EstSélectionné == true).ToList().Count > 0
                && sociétés.Where(s => s.EstSélectionnée == true).ToList().Count > 0;
            buttonOk.Opacity = (buttonOk.IsEnabled ? 1 : 0.5);
        }

        //***********************************************************************
        List<Badge> badgesAAjouter;
        public List<Badge> BadgesAAjouter
        {
            get { return badgesAAjouter; }
        }
        /// <summary>
        /// Builds a separate request for each ticked badge and sends it right away. Each request
        /// uses the selected group id, which is 0 for the "no group" entry, and all ticked company
        /// ids. badgesAAjouter ends up holding the badges that were sent.
        /// </summary>
        private void buttonOk_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            badgesAAjouter = new List<Badge>();
            foreach (Badge b in listBoxBadges.Items)
            {
                if (b.EstSélectionné)
                {
                    AddBadgesRequest request = new AddBadgesRequest();
                    request.Badges.Add(new AddBadgeItem {
                        NumeroBadge = b.BadgeNumber,
                        GroupeId = (comboBoxGroupes.SelectedItem as Groupe).GroupeId,
                        SocieteIds = sociétés.Where(x => x.EstSélectionnée).Select(x => x.SocieteId).ToList()
                    });
                    _badgeService.AddBadges(request);
                    badgesAAjouter.Add(b);
                }
            }
            // With nothing sent, an error box is shown and the window stays open.
            if (badgesAAjouter.Count() == 0) MessageBox.Show("Please check that badge numbers do not already exist", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            else DialogResult = true;
        }

        //***********************************************************************
        private void buttonAnnuler_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DialogResult = false;
        }
    }
}
