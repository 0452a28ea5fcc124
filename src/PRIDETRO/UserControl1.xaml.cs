/*
 * WPF control that prints its MyCanvas visual, fetches images with the API's authorization token,
 * and maps field ids to badge values.
 */
using System;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using OPTIMA_EE;
using OPTIMA_EE.Model;

namespace PRIDETRO
{
    public partial class UserControl1 : UserControl
    {
        private static System.Windows.Forms.Panel Pnl;
        private static string imprimanteName = "";

        #region "Main"

        public UserControl1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sends the API token in the Authorization header and returns the open response stream,
        /// which the caller reads and disposes.
        /// </summary>
        public async Task<Stream> GetImageFromUrl(string url)
        {
            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Add("Authorization", OptimaEEContext.Api.GetAuthorizationToken());
            return await httpClient.GetStreamAsync(url);
        }

        public void Print()
        {
            try
            {
                // Without ShowDialog, PrintVisual prints MyCanvas on the default printer under the
                // given job description.
                PrintDialog imprimante = new PrintDialog();
                imprimante.PrintVisual(MyCanvas, "User Control Printing.");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Erreur", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
        private string getDefaultPrint()
        {
            try
            {
                System.Drawing.Printing.PrintDocument pd = new System.Drawing.Printing.PrintDocument();

                return pd.PrinterSettings.PrinterName;
            }
            catch
            {
            }
            return "";
        }

        /// <summary>
        /// The numbering differs from PanelModel: 0 is the name, -1 the surname, -2 the passed
        /// number and -3 the name and surname joined. Other ids look up the badge's field value,
        /// e.g. "12" returns field 12's Valeur. A non-numeric id, a missing field or duplicate ids
        /// give an empty string.
        /// </summary>
        private string ChargerDonnéesChamps(string champ, Badge usager, string numeroBadge)
        {
            try
            {
                switch (int.Parse(champ))
                {
                    case 0:
                        return usager.Name;
                    case -1:
                        return usager.Surname;
                    case -2:
                        return numeroBadge;
                    case -3:
                        return usager.Name + " " + usager.Surname;

                    default:
                        ChampInfoBadge ChampInfoBadge = usager.ChampInfoBadge.SingleOrDefault(c => c.ChampId == int.Parse(champ));
                        if (ChampInfoBadge != null)
                            return ChampInfoBadge.Valeur;
                        break;
                }
            }
            catch { }

            return "";
        }

        #endregion
    }
}
