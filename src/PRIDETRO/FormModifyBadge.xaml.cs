/*
 * A dialog that edits one badge's number, name, surname, status, group, companies and validity
 * period, then saves it through BadgeService. On load it fills the controls from the badge, loads
 * every group and company, and marks the badge's companies as selected. Each company checkbox
 * change refilters the group combo to groups of the selected companies and re-evaluates whether OK
 * is enabled. The date pickers call VérifierPériode, which keeps the end date from falling before
 * the start and sets the flag the OK handler reads. OK copies the controls back into the badge and
 * closes with true only if UpdateBadge succeeds.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using OPTIMA_EE;
using OPTIMA_EE.Model;
using OPTIMA_EE.Service;

namespace PRIDETRO
{
    /// <summary>
    /// Logique d'interaction pour FormModifyBadge.xaml
    /// </summary>
    public partial class FormModifyBadge : Window
    {
        /// <summary>
        /// The badge passed to the constructor; the OK handler writes the edited values into this
        /// same object before UpdateBadge.
        /// </summary>
        private Badge badge;
        /// <summary>
        /// Every group, with the no-group entry inserted at index 0 during load; the filter reads
        /// from this full list.
        /// </summary>
        private List<Groupe> groupes;
        /// <summary>
        /// Every company; each one's EstSélectionnée flag mirrors its checkbox and drives the
        /// filtering, the OK gating and the saved SocieteIds.
        /// </summary>
        private List<Societe> sociétés;

        /// <summary>
        /// Built with OptimaEEContext.Api when the window is constructed, before any control is
        /// loaded.
        /// </summary>
        private readonly BadgeService _badgeService = new BadgeService(OptimaEEContext.Api);

        /// <summary>
        /// Groupe No Group. Only used for intern source code purpose
        /// </summary>
        private Groupe groupeAucunGroupe = new Groupe();

        /// <summary>
        /// true when both validity dates are filled
        /// </summary>
        private bool estPériodeValiditéOK = false;

        /// <summary>
        /// Only stores the badge; the controls are filled later, in Window_Loaded.
        /// </summary>
        public FormModifyBadge(Badge badge)
        {
            InitializeComponent();
            this.badge = badge;
        }

        /// <summary>
        /// Any exception is logged and the window stays open, with the controls filled only up to
        /// the point of failure.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Translation must run first, because the Title and the no-group label below read
                // text from translated labels.
                new Translate(this, Tools.GetConfigByKey("langue"));
                this.Title = labelModifierBadge.Content.ToString();

                // Format Date and Time to support many languages (6/10/1999 10:29:33 PM or 10/6/1999 22:29:33 or 7/4/1999 3:07:00 Or 6/10/1999 5:06



                if (Tools.GetConfigByKey("langue").Contains("en") || Tools.GetConfigByKey("langue").Contains("nl"))
                {
                    // For other languages the pickers keep their existing FormatString, which
                    // VérifierPériode and the OK handler also use for parsing.
                    this.dateTimePickerDebutValidite.FormatString = "MM/dd/yyyy HH:mm";
                    this.dateTimePickerFinValidite.FormatString = "MM/dd/yyyy HH:mm";
                }
                textBoxNumeroBadge.Text = this.badge.BadgeNumber.ToString();
                textBoxNom.Text = this.badge.Name;
                textBoxPrenom.Text = this.badge.Surname;
                // The status id is used directly as the combo index, and the OK handler writes
                // SelectedIndex back the same way.
                comboBoxStatut.SelectedIndex = this.badge.StatusId;

                // DateTime.MinValue means no date, so the picker is left empty.
                if (badge.DateDebutValidite != DateTime.MinValue)
                    this.dateTimePickerDebutValidite.Value = badge.DateDebutValidite;

                if (badge.DateFinValidite != DateTime.MinValue)
                    this.dateTimePickerFinValidite.Value = badge.DateFinValidite;
                

                this.groupes = this._badgeService.GetGroupes();
                this.sociétés = this._badgeService.GetSociétés();

                // The no-group entry has id 0 and the translated "not defined" text, and sits
                // first so that index 0 always means no group.
                this.groupeAucunGroupe.GroupeId = 0;
                this.groupeAucunGroupe.Libelle = labelNonDefini.Content.ToString();
                this.groupes = this._badgeService.GetGroupes();
                this.groupes.Insert(0, this.groupeAucunGroupe);
                this.comboBoxGroupes.ItemsSource = groupes;
                this.comboBoxGroupes.DisplayMemberPath = "Libelle";
                this.comboBoxGroupes.SelectedValuePath = "GroupeId";
                // Selects by GroupeId through SelectedValuePath rather than by object reference.
                this.comboBoxGroupes.SelectedValue = this.badge.GroupeId;


                Groupe groupe = this.groupes.SingleOrDefault(g => g.GroupeId == this.badge.GroupeId);
                this.listBoxSociétés.ItemsSource = this.sociétés;
                this.listBoxSociétés.SelectedValuePath = "SocieteId";
                // Selects in the list the company that owns the badge's current group.
                this.listBoxSociétés.SelectedValue = groupe.SocieteId;
                // Marks the companies whose ids are in the badge's SocieteIds; only these count as
                // selected for filtering and gating.
                List<Societe> s = (from _s in this.sociétés where badge.SocieteIds.Contains(_s.SocieteId) select _s).ToList();


                foreach (Societe ss in s)
                    ss.EstSélectionnée = true;
                // Filtering runs after the flags are set so that the combo shows only groups of
                // the badge's companies; gating then sets the initial OK state.
                this.FiltrerGroupesParSociété();
                this.GérerBoutonOK();
            }
            catch (Exception ex)
            {
                TraceErreur.TracerErreur(ex);
            }
        }

        /// <summary>
        /// Showing only the groups of the selected sociétés
        /// </summary>
        private void FiltrerGroupesParSociété()
        {
            try
            {
                // The current selection is saved before the ItemsSource is replaced, so that it
                // can be restored if it is still offered.
                Groupe groupeSélectionné = this.comboBoxGroupes.SelectedItem as Groupe;
                List<Groupe> groupesFiltrés = new List<Groupe>();
                // Groups are added company by company, in company order. A group appears only if
                // its SocieteId matches a company that is selected.
                foreach (Societe ss in this.sociétés)
                {
                    foreach (Groupe g in this.groupes)
                    {
                        if (ss.EstSélectionnée)
                        {
                            if (g.SocieteId == ss.SocieteId)
                                groupesFiltrés.Add(g);
                        }
                    }
                }
                // The no-group entry is always first, so the combo is never empty even when no
                // company is selected.
                groupesFiltrés.Insert(0, this.groupeAucunGroupe);
                this.comboBoxGroupes.ItemsSource = null;
                this.comboBoxGroupes.ItemsSource = groupesFiltrés;
                this.comboBoxGroupes.DisplayMemberPath = "Libelle";
                this.comboBoxGroupes.SelectedValuePath = "GroupeId";
                // Example: group G of company A is selected and A is unchecked. G is no longer in
                // the filtered list, so the selection falls back to index 0, no group.
                if (groupeSélectionné != null)
                {
                    // The match is by GroupeId, but the same Groupe objects are shared between
                    // lists, so selecting the saved item works.
                    if (groupesFiltrés.Where(g => g.GroupeId == groupeSélectionné.GroupeId).ToList().Count > 0)
                        this.comboBoxGroupes.SelectedItem = groupeSélectionné;
                    else
                        this.comboBoxGroupes.SelectedIndex = 0;
                }
                else
                    this.comboBoxGroupes.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                TraceErreur.TracerErreur(ex);
            }
        }

        /// <summary>
        /// Checking that both validity dates are filled and that the end is not before the start
        /// </summary>
        private void VérifierPériode()
        {
            try
            {
                // An empty picker text leaves its date null, which makes the period incomplete.
                DateTime? dateDebutValidite = null;
                DateTime? dateFinValidite = null;
                CultureInfo provider= CultureInfo.InvariantCulture;
                // The text is parsed with the picker's own FormatString under InvariantCulture. A
                // parse failure is logged and leaves the flag unchanged.
                if (!string.IsNullOrEmpty(dateTimePickerDebutValidite.Text))
                {
                    dateDebutValidite = DateTime.ParseExact(dateTimePickerDebutValidite.Text, this.dateTimePickerDebutValidite.FormatString, provider);
                }
                if (!string.IsNullOrEmpty(dateTimePickerFinValidite.Text))
                {
                    dateFinValidite = DateTime.ParseExact(dateTimePickerFinValidite.Text, this.dateTimePickerFinValidite.FormatString, provider);
                }
                if (dateDebutValidite !=null && dateFinValidite!=null)
                {
                    // Example: start 14:00 and end 09:00 on the same day. The end is moved up to
                    // 14:00, which raises the end picker's ValueChanged and runs this method again
                    // with equal dates.
                    if (dateDebutValidite > dateFinValidite)
                        this.dateTimePickerFinValidite.Value = dateDebutValidite;
                   
                    // The flag is true only when both dates parse; it is written here and read by
                    // the OK handler.
                    this.estPériodeValiditéOK = true;
                }
                else
                    this.estPériodeValiditéOK = false;
            }
            catch(Exception ex)
            {
                TraceErreur.TracerErreur(ex);
            }
        }


        /// <summary>
        /// Validating button "OK" if data are completed
        /// </summary>
        private void GérerBoutonOK()
        {
            // OK needs at least one selected company and a name that is not blank; the first name
            // is not checked.
            bool sociétéCochée = (from s in this.sociétés where s.EstSélectionnée select s).ToList().Count > 0;
            bool nomRenseigné = !string.IsNullOrWhiteSpace(this.textBoxNom.Text);
            if (!nomRenseigné)
            {
                // The label turns red here but is set back to white only in textBoxNom_KeyDown,
                // not when the name becomes valid.
                labelNom.Foreground = Brushes.Red;
            }
           
            // When disabled, the button is also dimmed to half opacity.
            this.buttonOk.IsEnabled = sociétéCochée && nomRenseigné;
            this.buttonOk.Opacity = this.buttonOk.IsEnabled ? 1 : 0.5;
        }

      

        private void buttonOk_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {

                // Gating is evaluated again on press, and nothing is saved while OK is disabled.
                GérerBoutonOK();
                if (!this.buttonOk.IsEnabled)
                    return;

                // SelectedValue is the GroupeId, so choosing no group stores 0.
                this.badge.GroupeId = int.Parse(this.comboBoxGroupes.SelectedValue.ToString());
                this.badge.StatusId = this.comboBoxStatut.SelectedIndex;
                this.badge.Name = this.textBoxNom.Text;
                this.badge.Surname = this.textBoxPrenom.Text;
                // The company ids are rebuilt from the current checkbox flags, replacing the ids
                // loaded from the badge.
                this.badge.SocieteIds.Clear();
                foreach (Societe s in this.sociétés)
                {
                    if (s.EstSélectionnée)
                    {
                        this.badge.SocieteIds.Add(s.SocieteId);
                    }
                }
               
                // VérifierPériode may move the end date up to the start. If only one date is
                // filled, the flag is false and neither branch below runs, so the badge keeps its
                // previous dates.
                VérifierPériode();
                if (this.estPériodeValiditéOK)
                {
                    CultureInfo provider= CultureInfo.InvariantCulture;
                    this.badge.DateDebutValidite = DateTime.ParseExact(this.dateTimePickerDebutValidite.Text, this.dateTimePickerDebutValidite.FormatString,provider);
                    this.badge.DateFinValidite = DateTime.ParseExact(this.dateTimePickerFinValidite.Text, this.dateTimePickerFinValidite.FormatString,provider);
                }
                // Both dates cleared: the period is saved as none, DateTime.MinValue as on load.
                else if (this.dateTimePickerDebutValidite.Text == "" && this.dateTimePickerFinValidite.Text == "")
                    this.badge.DateDebutValidite = this.badge.DateFinValidite = DateTime.MinValue;
                // The dialog closes only on a successful update; otherwise it stays open for
                // another try.
                if (_badgeService.UpdateBadge(badge))
                    this.DialogResult = true;
            }
            catch (Exception ex)
            {
                TraceErreur.TracerErreur(ex);
            }
        }

        private void buttonAnnuler_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Setting DialogResult closes the dialog and reports false to the caller.
            this.DialogResult = false;
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            // The company is found by matching its Libelle to the checkbox text, so company names
            // must be unique, because SingleOrDefault throws on duplicates.
            Societe societe = this.sociétés.SingleOrDefault(s => s.Libelle == cb.Content.ToString());
            // Copies the checkbox state into the flag, then refilters and regates, just as the
            // Checked handler does.
            societe.EstSélectionnée = cb.IsChecked.Value;
            this.FiltrerGroupesParSociété();
            this.GérerBoutonOK();
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            Societe societe = this.sociétés.SingleOrDefault(s => s.Libelle == cb.Content.ToString());
            societe.EstSélectionnée = cb.IsChecked.Value;
            this.FiltrerGroupesParSociété();
            this.GérerBoutonOK();
        }

        /// <summary>
        /// Each date change re-runs the period check, so the flag stays current for the OK handler.
        /// </summary>
        private void dateTimePickerDebutValidite_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            this.VérifierPériode();
        }

        private void dateTimePickerFinValidite_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            VérifierPériode();
        }

        private void dateTimePickerValidite_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.VérifierPériode();
        }

        private void textBoxNom_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Clears the red warning as soon as the user types in the name.
            labelNom.Foreground = Brushes.White;           
        }

        private void textBoxNom_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            
            // Gating runs on KeyUp because by then the typed key is already in the Text.
            this.GérerBoutonOK();
        }
    }
}
