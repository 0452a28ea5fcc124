/*
 * Shows an error message and lets the user edit the "host" setting in the configuration; saving
 * stores it and restarts the application, while Exit shuts it down.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace PRIDETRO
{
    /// <summary>
    /// Logique d'interaction pour FormEditHost.xaml
    /// </summary>
    public partial class FormEditHost : Window
    {
        public FormEditHost(string message)
        {
            InitializeComponent();
            labelError.Content = message;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Prefills the box with the stored host, then sets Save's state for that text.
            if (Tools.GetConfigByKey("host") != null)
                textBoxHost.Text = Tools.GetConfigByKey("host");
            GérerButtonSave();
        }

        private void GérerButtonSave()
        {
            // Save is enabled only when the text is not empty.
            buttonSave.IsEnabled = (textBoxHost.Text != String.Empty);
            buttonSave.Opacity = buttonSave.IsEnabled ? 1 : 0.5;
        }

        private void buttonSave_Click(object sender, RoutedEventArgs e)
        {
            ValiderFormulaire();
        }

        private void buttonExit_Click(object sender, MouseButtonEventArgs e)
        {
            // Exit shuts down the whole application instead of closing only this window.
            Application.Current.Shutdown();
        }

        private void textBoxHost_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            GérerButtonSave();
        }

        private void textBoxHost_KeyUp(object sender, KeyEventArgs e)
        {
            // Enter saves only when Save itself is enabled, so an empty host is never saved.
            if (e.Key == System.Windows.Input.Key.Return && buttonSave.IsEnabled)
                ValiderFormulaire();
        }

        private void ValiderFormulaire()
        {
            Tools.UpdateConfigByKey("host", textBoxHost.Text);
            // Restart starts a new instance that reads the updated host, and Shutdown then ends
            // this one.
            System.Windows.Forms.Application.Restart();
            Application.Current.Shutdown();

        }
    }
}
