using System.Windows;

namespace PRIDETRO
{
    /// <summary>
    /// Logique d'interaction pour MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Not opened at startup; App.xaml starts on FormStart.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
