/*
 * Appends a formatted record of an exception to a traces.log file in a Logs folder under the
 * machine-wide application data directory. The static constructor builds the paths once. Each
 * TracerErreur call then makes sure the folder and file exist and deletes the file if it has grown
 * past about 10 MB. It then appends the date, message, source, method, stack trace and help link,
 * followed by a separator line.
 */
using System;
using System.IO;

namespace PRIDETRO
{
    class TraceErreur
    {
        #region Attributs
        // Variables
        private static string strRépertoireProgramData;
        private static string strRépertoireLogs;
        private static string strFichierLogs;

        #endregion

        #region Méthodes

        public static void TracerErreur(Exception ex)
        {
            // The file must exist before VérifierTailleFichier runs, because reading
            // FileInfo.Length on a missing file throws FileNotFoundException.
            CréerFichierLogs();
            VérifierTailleFichier();

            // Variables
            string strDate = DateTime.Now.ToShortDateString();
            string strHeure = DateTime.Now.ToLongTimeString();
            string strMessageException = "Message : " + ex.Message;
            string strSourceException = "Source : " + ex.Source;
            // TargetSite can be null, for example for an exception that was never thrown, hence
            // the null-conditional call.
            string strFonction = "Fonction : " + ex.TargetSite?.ToString();
            string strTrace = "Pile : " + ex.StackTrace;
            string strLiens = "Aide : " + ex.HelpLink;

            // On écrit dans le fichier
            try
            {
                // Opening in append mode creates the file again when the size check has just
                // deleted it.
                StreamWriter streamWriter = new StreamWriter(strFichierLogs, true);
                streamWriter.WriteLine(strDate + " " + strHeure + " : ");
                streamWriter.WriteLine(strMessageException);
                streamWriter.WriteLine(strSourceException);
                streamWriter.WriteLine(strFonction);
                streamWriter.WriteLine(strTrace);
                streamWriter.WriteLine(strLiens);
                streamWriter.WriteLine("----------------------------------------------------------------------");
                streamWriter.Close();
            }
            catch (Exception exc)
            {
                // A failure while writing is only echoed to the console, so an error from this
                // block does not reach the caller.
                Console.Write(exc.ToString());
            }
        }

        private static void CréerFichierLogs()
        {
            // Si le répertoire Logs n'existe pas, on le crée
            if (!System.IO.Directory.Exists(strRépertoireLogs))
                System.IO.Directory.CreateDirectory(strRépertoireLogs);

            // Si le fichier Logs n'existe pas, on le crée
            if (!File.Exists(strFichierLogs))
                File.Create(strFichierLogs).Dispose();

        }

        private static void VérifierTailleFichier()
        {
            // Si le fichier Logs contient plus de 10Mo de logs, on le supprime
            FileInfo fi = new FileInfo(strFichierLogs);
            // The limit is 10,000,000 bytes, and the whole file is dropped rather than trimmed, so
            // every older entry is lost.
            if (fi.Length > 10000000)
                fi.Delete();
        }

        #endregion

        /// <summary>
        /// Déclaration des variables du fichier
        /// </summary>
        static TraceErreur()
        {
            strRépertoireProgramData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            // The log folder sits in fixed vendor and application subfolders of the common
            // application data directory.
            strRépertoireLogs = strRépertoireProgramData + Path.DirectorySeparatorChar + "Contoso Systems" + Path.DirectorySeparatorChar + "Optima EE" + Path.DirectorySeparatorChar + "Logs";
            strFichierLogs = strRépertoireLogs + Path.DirectorySeparatorChar + "traces.log";
        }
    }
}
