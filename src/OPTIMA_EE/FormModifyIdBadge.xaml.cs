/*
 * Dialog that replaces a badge's number, either typed into a numeric box or learned from a card
 * read by the encoder. Window_Loaded fills in the title, the user line and the starting encoder
 * state. Code outside calls LireCarte with each serial read and GérerEtatEncodeur with each state
 * change. isLearning, set by the two mode buttons, decides which box OK reads. OK asks for
 * confirmation, then passes the badge and the new number to BadgeService.ChangedBadgeId, and
 * closes the dialog with a true result only when that call returns true.
 */
using EncodeurUSB;
using OPTIMA_EE;
using OPTIMA_EE.Model;
using OPTIMA_EE.Service;
using PRIDETRO;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace OPTIMA_EE
{
    /// <summary>
    /// Logique d'interaction pour FormModifyIdBadge.xaml
    /// </summary>
    public partial class FormModifyIdBadge : Window
    {
        #region Fileds
        /// <summary>
        /// One service per dialog, built on the shared API instance in OptimaEEContext.
        /// </summary>
        private readonly BadgeService _badgeService = new BadgeService(OptimaEEContext.Api);
        private String etatEncodeur = "0";
        private bool isLearning = false;
        private Badge badge = null;
        /// <summary>
        /// Public flags for the OK button. GérerBoutonOK recomputes them, and nothing in this class
        /// applies them to the button itself.
        /// </summary>
        public bool isEnableButtonOk = false;
        public double opacityValueButtonOk = 0.5;
        #endregion

        #region Construceurs
        /// <summary>
        /// etatEncodeur is the encoder state as a number in text form, for example "0", and is
        /// shown on load.
        /// </summary>
        public FormModifyIdBadge(Badge badge, string etatEncodeur)
        {
            InitializeComponent();
            this.badge = badge;
            this.etatEncodeur = etatEncodeur;
        }

        #endregion

        #region Fonctions
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Labels are read after this call, so any text it sets on them is what the title
                // and user line are built from.
                new Translate(this, Tools.GetConfigByKey("langue"));

                Title = this.labelUpdateBadge.Content.ToString() + " : " + badge.BadgeNumber;
                labelUsager.Content = this.labelUsager.Content.ToString() + " : " + badge.Name + " " + badge.Surname;
                textBoxNumeroBadge.Value = badge.BadgeNumber;
                GérerEtatEncodeur("etat",etatEncodeur);
                GérerBoutonOK();
            }
            catch (Exception ex)
            {
                TraceErreur.TracerErreur(ex);
            }
        }

        private void buttonOk_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                long numBadge=0;
                // isLearning picks the source. Int64.Parse throws on empty or non-numeric text,
                // and the catch below shows that as a message box.
                if (isLearning)
                    numBadge = Int64.Parse(textBoxNumeroBadgeByLearn.Text);
                else numBadge = Int64.Parse(textBoxNumeroBadge.Value.ToString());
                // Nothing changes unless the user picks OK in the warning; Cancel leaves the
                // dialog open.
                if (MessageBox.Show(labelWarning.Content.ToString(), "Warning", MessageBoxButton.OKCancel, MessageBoxImage.Asterisk) == MessageBoxResult.OK)
                {
                    // A false return keeps the dialog open with an error message, while an
                    // exception from the service lands in the catch below.
                    if (_badgeService.ChangedBadgeId(badge,numBadge))
                        this.DialogResult = true;
                    else
                        MessageBox.Show(labelmessage.Content.ToString(), "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Server error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void buttonAnnuler_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DialogResult = false;
        }

        private void buttonManuel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Manual mode hides the learning and encoder-status areas and shows the typed number
            // box.
            gridLearnBadge.Visibility = gridStatusEncodeur.Visibility = Visibility.Hidden;
            buttonManuel.Background.Opacity = 30;
            buttonApprentissage.Background.Opacity = 0;
            labelBadgeNumbre.Visibility = textBoxNumeroBadge.Visibility = Visibility.Visible;
            isLearning = false;
        }

        private void buttonApprentissage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Learning mode is the reverse: it shows the learned number and the encoder status and
            // hides the manual box.
            gridLearnBadge.Visibility = gridStatusEncodeur.Visibility = Visibility.Visible;
            buttonManuel.Background.Opacity = 0;
            buttonApprentissage.Background.Opacity = 30;
            labelBadgeNumbre.Visibility = textBoxNumeroBadge.Visibility = Visibility.Hidden;
            isLearning = true;
        }

        private void textBoxNumeroBadge_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            GérerBoutonOK();
        }

        private void textBoxNumeroBadgeByLearn_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            GérerBoutonOK();
        }

        /// <summary>
        /// Enabling depends only on the manual box. For example, a value of 0 gives false and 0.5,
        /// and 12 gives true and 1.
        /// </summary>
        private void GérerBoutonOK()
        {
            this.isEnableButtonOk = (textBoxNumeroBadge.Value > 0);
            opacityValueButtonOk = isEnableButtonOk ? 1 : 0.5;
        }
        /// <summary>
        /// Masks a raw serial to the format chosen in comboBoxFormat, with each mask read from
        /// config when present. With the default masks, 0x12345678 becomes 0x5678 at index 0 and
        /// 0x345678 at index 1. At index 2 the value is first halved, dropping its lowest bit, so
        /// 0x0ABCDEF1 becomes 0x055E6F78 and then 0x015E6F78. Any other index keeps the serial
        /// whole.
        /// </summary>
        public void LireCarte(Int64 numeroSerie)
        {
            if (comboBoxFormat.SelectedIndex == 0)
                numeroSerie = numeroSerie & (Tools.getConfigHexaByKey("bits16") == null ? 0x0000ffff : (Int64)Tools.getConfigHexaByKey("bits16"));

            else if (comboBoxFormat.SelectedIndex == 1)
                numeroSerie = numeroSerie & (Tools.getConfigHexaByKey("bits24") == null ? 0x00ffffff : (Int64)Tools.getConfigHexaByKey("bits24"));
            else if (comboBoxFormat.SelectedIndex == 2)
                numeroSerie = (numeroSerie / 2) & (Tools.getConfigHexaByKey("bits26") == null ? 0x03ffffff : (Int64)Tools.getConfigHexaByKey("bits26"));

            textBoxNumeroBadgeByLearn.Text = numeroSerie.ToString();
        }

        /// <summary>
        /// Only the control name "etat" is handled; any other name does nothing.
        /// </summary>
        public void GérerEtatEncodeur(String control, String value)
        {
            if (control == "etat")
            {
                // The text goes through int and then byte, so a non-numeric value throws.
                Encodeur.Etat result = (Encodeur.Etat)(byte)int.Parse(value);
                BrushConverter bc = new BrushConverter();
                switch (result)
                {
                    case Encodeur.Etat.Visualisation:
                        labelEtat.Content = labelEncodeurConnecté.Content;
                        labelEtat.Foreground = (Brush)bc.ConvertFrom("#FF8DC63F");
                        break;
                    case Encodeur.Etat.Deconnecte:
                        labelEtat.Content = labelEncodeurDeconnecté.Content;
                        labelEtat.Foreground = (Brush)bc.ConvertFrom("#FFEA3737");
                        break;
                    // The last three states change only the text, so the label keeps the colour
                    // set by the previous connected or disconnected state.
                    case Encodeur.Etat.Apprentissage:
                        labelEtat.Content = labelApprentissageBadge.Content;
                        break;
                    case Encodeur.Etat.AttenteCarte:
                        labelEtat.Content = labelAttenteCarte.Content;
                        break;
                    case Encodeur.Etat.AttentRetraitCarte:
                        labelEtat.Content = labelAttenteRetrait.Content;
                        break;
                }
            }
        }
        #endregion
    }
}
