/*
 * Lets the user create a range of consecutive badge numbers tied to one or more companies and an
 * optional group, then sends them to the badge service in one request. On load it fetches the
 * companies and groups, translates the window, and shows the groups of the checked companies after
 * a shared "no group" entry. Each checkbox change updates the company's EstSélectionnée flag,
 * rebuilds the group list and rechecks the OK button. The two numeric controls keep the first
 * number plus the quantity within a fixed limit. On success the window records the range in
 * NombreBadge and NumeroBadge and closes with DialogResult true.
 */
using Newtonsoft.Json;
using OPTIMA_EE;
using OPTIMA_EE.Model;
using OPTIMA_EE.Service;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Xceed.Wpf.Toolkit;

namespace PRIDETRO
{
    /// <summary>
    /// Logique d'interaction pour FormAddBadges.xaml
    /// </summary>
    public partial class FormAddBadges : Window
    {
        /// <summary>
        /// Both fetch calls and the final AddBadges request go through this one service instance.
        /// </summary>
        private readonly BadgeService _badgeService = new BadgeService(OptimaEEContext.Api);
        public int NombreBadge { get; internal set; }
        public long NumeroBadge { get; internal set; }

        private List<Groupe> groupes;
        private List<Societe> sociétés;
        /// <summary>
        /// Shared "no group" entry with GroupeId 0, placed at index 0 of both the full and the
        /// filtered group lists so a group choice always exists.
        /// </summary>
        private Groupe groupeAucunGroupe = new Groupe();

        public FormAddBadges()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Translation runs first, because the title and the "no group" label are read from
                // label contents on the next lines.
                new Translate(this, Tools.GetConfigByKey("langue"));
                this.Title = labelAjouterSerieBadges.Content.ToString();
                // Companies must be loaded before FiltrerGroupesParSociété and GérerBoutonOK,
                // which both iterate this list.
                sociétés = this._badgeService.GetSociétés();
                groupeAucunGroupe.GroupeId = 0;
                groupeAucunGroupe.Libelle = labelNonDefini.Content.ToString();
                groupes = this._badgeService.GetGroupes();
                groupes.Insert(0, groupeAucunGroupe);
                listBoxSociétés.ItemsSource = sociétés;
                listBoxSociétés.SelectedValuePath = "SocieteId";
                FiltrerGroupesParSociété();
                GérerBoutonOK();
            }
            catch (System.Exception ex)
            {
                TraceErreur.TracerErreur(ex);
            }
        }

        /// <summary>
        /// Shows only the groups whose SocieteId matches a checked company, and keeps the current
        /// selection when its GroupeId is still in the new list.
        /// </summary>
        private void FiltrerGroupesParSociété()
        {
            try
            {
                Groupe groupeSélectionné = comboBoxGroupes.SelectedItem as Groupe;
                List<Groupe> groupesFiltrés = new List<Groupe>();
                foreach (Societe s in sociétés)
                {
                    foreach (Groupe g in groupes)
                    {
                        if (s.EstSélectionnée)
                        {
                            if (g.SocieteId == s.SocieteId)
                                groupesFiltrés.Add(g);
                        }
                    }
                }
                groupesFiltrés.Insert(0, groupeAucunGroupe);
                // Clearing ItemsSource first makes the combo rebind to the new list object.
                comboBoxGroupes.ItemsSource = null;
                comboBoxGroupes.ItemsSource = groupesFiltrés;
                comboBoxGroupes.DisplayMemberPath = "Libelle";
                comboBoxGroupes.SelectedValuePath = "GroupeId";
                // If the previous group's company was unchecked, its group is gone and the
                // selection falls back to "no group" at index 0.
                if (groupeSélectionné != null)
                {
                    if (groupesFiltrés.Where(g => g.GroupeId == groupeSélectionné.GroupeId).ToList().Count > 0)
                        comboBoxGroupes.SelectedItem = groupeSélectionné;
                    else
                        comboBoxGroupes.SelectedIndex = 0;
                }
                else
                    comboBoxGroupes.SelectedIndex = 0;
            }
            catch (System.Exception ex)
            {
                TraceErreur.TracerErreur(ex);
            }
        }

        private void GérerBoutonOK()
        {
            // A null Value compares as false, so an empty field keeps OK disabled; at least one
            // company must also be checked.
            buttonOk.IsEnabled = ((decimalUpDownPremierBadge.Value > 0) &&
                (decimalUpDownQuantité.Value > 0) &&
                (sociétés.Where(s => s.EstSélectionnée).ToList().Count > 0));
            buttonOk.Opacity = buttonOk.IsEnabled ? 1 : 0.5;
        }

        private void buttonOk_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                // The decimal values go through their string form, so 100 gives "100" and parses
                // to 100.
                var premierBadge = long.Parse(decimalUpDownPremierBadge.Value.ToString());
                var quantiteBadged = int.Parse(decimalUpDownQuantité.Value.ToString());
                Groupe groupeSelectionne = comboBoxGroupes.SelectedItem as Groupe;
                var request = new AddBadgesRequest();
                // Builds one item per number in the half-open range, for example first 100 and
                // quantity 3 give 100, 101 and 102, each with the same group and the same list of
                // checked company ids.
                for (long i = premierBadge; i < premierBadge + quantiteBadged; i++)
                {
                    var badgeItem = new AddBadgeItem
                    {
                        NumeroBadge = i,
                        GroupeId = groupeSelectionne.GroupeId,
                        SocieteIds = sociétés.Where(x => x.EstSélectionnée).Select(x => x.SocieteId).ToList()
                    };
                    request.Badges.Add(badgeItem);
                }

                // The caller reads NombreBadge and NumeroBadge only after DialogResult is true; on
                // failure the window stays open.
                if (_badgeService.AddBadges(request))
                {
                    NombreBadge = quantiteBadged;
                    NumeroBadge = premierBadge;
                    this.DialogResult = true;
                }
                else
                    System.Windows.MessageBox.Show("Please check that badge numbers do not already exist", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            catch (System.Exception ex)
            {
                TraceErreur.TracerErreur(ex);
            }
            finally
            {
                // Runs on success, failure and exception, so the wait cursor is always cleared.
                Mouse.OverrideCursor = Cursors.Arrow;
            }
        }

        private void buttonAnnuler_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DialogResult = false;
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            // The company is found by its displayed label, so two companies with the same Libelle
            // would make SingleOrDefault throw.
            Societe societé = sociétés.SingleOrDefault(s => s.Libelle == cb.Content.ToString());
            societé.EstSélectionnée = cb.IsChecked.Value;
            FiltrerGroupesParSociété();
            GérerBoutonOK();
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            // Same lookup as the Unchecked handler; both copy IsChecked into the company flag
            // before refiltering.
            Societe societé = sociétés.SingleOrDefault(s => s.Libelle == cb.Content.ToString());
            societé.EstSélectionnée = cb.IsChecked.Value;
            FiltrerGroupesParSociété();
            GérerBoutonOK();
        }

        private void decimalUpDownPremierBadge_ValueChanged(object sender,
            RoutedPropertyChangedEventArgs<object> e)
        {
            // Clamping runs only when this field holds a value, but the OK state is rechecked
            // either way.
            if (decimalUpDownPremierBadge.Value.HasValue)
                VérifierNumérosSaisis();
            GérerBoutonOK();
        }

        private void decimalUpDownQuantité_ValueChanged(object sender,
            RoutedPropertyChangedEventArgs<object> e)
        {
            if (decimalUpDownQuantité.Value.HasValue)
                VérifierNumérosSaisis();
            GérerBoutonOK();
        }

        /// <summary>
        /// Lowers the quantity one step at a time until first number plus quantity is at most lim,
        /// so the last number created stays below lim.
        /// </summary>
        private void VérifierNumérosSaisis()
        {
            long lim = 4294967296;

            try
            {
                // Returns early while either control field is still null, since a control's
                // ValueChanged can fire before both fields are assigned.
                if ((decimalUpDownPremierBadge == null) || (decimalUpDownQuantité == null)) return;
                // Example: first 4294967290 and quantity 10 sum to 4294967300, so the quantity
                // drops to 6 and the sum equals lim; a null value makes the sum null and the
                // comparison false.
                while ((decimalUpDownPremierBadge.Value + decimalUpDownQuantité.Value) > lim)
                    decimalUpDownQuantité.Value--;
            }
            catch (System.Exception ex)
            {
                TraceErreur.TracerErreur(ex);
            }
        }
    }
}
