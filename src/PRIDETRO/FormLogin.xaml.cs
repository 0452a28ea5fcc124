/*
 * Login window: loads the login options and user list from LoginService, lets the user pick the
 * interface language, and authenticates. Depending on the server setting, the user either picks a
 * name from a list or types one. A successful login opens FormMain; a two-factor requirement opens
 * UserVerification. In both cases this window then closes. HTTP 401 shows the invalid-password
 * text, and other failures show the exception message.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Management;
using System.IO.Ports;
using System.Windows.Input;
using OPTIMA_EE.Model;
using OPTIMA_EE;
using EncodeurUSB;
using System.Media;
using System.Windows.Threading;
using OPTIMA_EE.Service;
namespace PRIDETRO
{
    /// <summary>
    /// Logique d'interaction pour FormLogin.xaml
    /// </summary>
    public partial class FormLogin : Window
    {
        private readonly LoginService _loginService = new LoginService(OptimaEEContext.Api);
        private bool enableManualLogin = false;
       
        public FormLogin()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Translate t = new Translate(this, Tools.GetConfigByKey("langue"));

                comboBoxLanguage.ItemsSource = t.Langues;
                comboBoxLanguage.DisplayMemberPath = "Value";
                comboBoxLanguage.SelectedValuePath = "Key";
                // The change handler is attached only after this assignment, so setting the
                // initial language does not retranslate or rewrite the configuration.
                comboBoxLanguage.SelectedValue = Tools.GetConfigByKey("langue");
                comboBoxLanguage.SelectionChanged += comboBoxLanguage_Change;

                labelHost.Content = OptimaEEContext.HostName;
                LoginModel loginModel = _loginService.GetLoginModel();

                enableManualLogin = loginModel.EnableManualLogin;
                // Manual login shows the free-text name box and hides the user list; otherwise the
                // reverse.
                textBlockUser.Visibility = enableManualLogin ? Visibility.Visible : Visibility.Hidden;
                comboBoxUser.Visibility = enableManualLogin ? Visibility.Hidden : Visibility.Visible;
                comboBoxUser.ItemsSource = loginModel.Utilisateurs;
                comboBoxUser.DisplayMemberPath = "Text";
                comboBoxUser.SelectedValuePath = "Value";
                comboBoxUser.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Server error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void comboBoxLanguage_Change(object sender, SelectionChangedEventArgs e)
        {
            // Retranslates the window and saves the choice as the "langue" setting for the next
            // start.
            new Translate(this, comboBoxLanguage.SelectedValue.ToString());
            Tools.UpdateConfigByKey("langue", comboBoxLanguage.SelectedValue.ToString());
        }

        private void buttonLogin_Click(object sender, RoutedEventArgs e)
        {
            Connexion();
        }

        private void textboxPasswordBoxUser_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return) Connexion();
        }

        private void buttonEditHost_MouseUp(object sender, MouseButtonEventArgs e)
        {
            FormEditHost fm = new FormEditHost("");
            fm.ShowDialog();
        }

        private void Connexion()
        {
            // An empty list leaves no selected value, which gives id 0.
            int possibleUserId = Convert.ToInt32(comboBoxUser.SelectedValue);
            try
            {
                // Manual login sends user id 0 plus the typed name; list login sends the selected
                // id and a null name.
                Utilisateur user = _loginService.Login(
                    enableManualLogin ? 0 : possibleUserId,
                    textboxPasswordBoxUser.Password,
                    Tools.GetConfigByKey("langue"),
                    enableManualLogin ? textBlockUser.Text : null
                );
                FormMain fm = new FormMain(user);
                fm.Show();
                this.Close();
            }
            catch (TwoFactorVerificationException)
            {
                // Verification continues with the id selected in the list or, in manual login, with
                // the id of the listed user bearing the typed name.
                UserVerification fm = new UserVerification(enableManualLogin ? Convert.ToInt32(comboBoxUser.Items.OfType<SelectItem>().FirstOrDefault(u => u.Text == textBlockUser.Text)?.Value) : possibleUserId);
                fm.Show();
                this.Close();
            }
            catch (System.Net.WebException ex)
            {
                System.Net.HttpWebResponse response = ex.Response as System.Net.HttpWebResponse;
                // Only an HTTP 401 response counts as a wrong password; any other web failure
                // shows the raw message.
                if (response != null && response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    MessageBox.Show(invalidPassword.Content.ToString(), "Login error", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                else
                {
                    MessageBox.Show(ex.Message, "Server error", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }            
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Server error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }        
    }
}
