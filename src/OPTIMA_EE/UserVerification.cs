/*
 * Window asking for a verification code for the user id given to it. Pressing Enter in the code
 * box or clicking Save sends the id, the code and the configured language to
 * LoginService.UserVerification. On success it opens FormMain with the returned data and closes
 * itself. Any exception shows the wrong-code text instead. Cancel goes back to a new FormLogin,
 * and Save is enabled only while the code box holds text.
 */
using OPTIMA_EE;
using OPTIMA_EE.Service;
using PRIDETRO;
using System;
using System.Windows;
using System.Windows.Input;

namespace OPTIMA_EE
{
    /// <summary>
    /// Logique d'interaction pour UserVerification.xaml
    /// </summary>
    public partial class UserVerification : Window
    {
        #region Fields

        private Translate _translate;
        private readonly int utilisateurId;
        private readonly LoginService _loginService = new LoginService(OptimaEEContext.Api);

        #endregion

        #region Constructeur

        public UserVerification(int utilisateurId)
        {
            InitializeComponent();

            this.utilisateurId = utilisateurId;
        }

        #endregion

        #region Méthodes

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // _translate is set here, and the catch in ValiderFormulaire needs it for its error
            // text.
            _translate = new Translate(Tools.GetConfigByKey("langue"));
            Title = _translate.GetString("UserVerification.Title");
            Message.Text = _translate.GetString("UserVerification.Message");
            lblCode.Content = _translate.GetString("UserVerification.Code");
            lblError.Text = string.Empty;
        }

        private void GérerButtonSave()
        {
            buttonSave.IsEnabled = (tbCode.Text != string.Empty);
            buttonSave.Opacity = (buttonSave.IsEnabled) ? (1) : (0.5);
        }

        private void ValiderFormulaire()
        {
            try
            {
                // The code text goes through exactly as typed, with no trimming.
                var userData = _loginService.UserVerification(utilisateurId, tbCode.Text, Tools.GetConfigByKey("langue"));

                FormMain admin = new FormMain(userData);
                admin.Show();
                Close();
            }
            catch (Exception)
            {
                lblError.Text = _translate.GetString("UserVerification.WrongCode");
            }
        }

        private void tbCode_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            GérerButtonSave();

        }

        private void tbCode_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Each key release clears the last error, so the message goes away as soon as the user
            // types again.
            lblError.Text = string.Empty;
            // Enter submits whether or not buttonSave is enabled.
            if (e.Key == Key.Enter)
                ValiderFormulaire();
        }

        private void buttonSave_Click(object sender, RoutedEventArgs e)
        {
            ValiderFormulaire();
        }

        private void buttonAnnuler_Click(object sender, MouseButtonEventArgs e)
        {
            FormLogin login = new FormLogin();
            login.Show();
            this.Close();
        }
        #endregion
    }
}
