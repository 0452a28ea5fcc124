/*
 * About window that shows the executing assembly's four-part version in labelVersion as "Version :
 * " plus the number, and opens the vendor web site in the default browser when its label is
 * clicked.
 */
using System;
using System.Windows;
using System.Windows.Input;
using OPTIMA_EE;
using System.Reflection;

namespace PRIDETRO
{
    public partial class FormAbout : Window
    {
        public FormAbout()
        {
            InitializeComponent();

            Assembly assembly = Assembly.GetExecutingAssembly();

            labelVersion.Content = "Version : " + assembly.GetName().Version.ToString();
        }
        private void labelWebSite_MouseUp(object sender, MouseButtonEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.vendor.example");
        }
    }
}
