// Stand-in for the fingerprint reader's enrolment component (a device that cannot be had here).
// Enroll does not capture anything: it takes as the template the bytes of the file Enrol.sag in
// the folder given to CreateObject, and leaves Template null when that file is absent.
using System.IO;

namespace CBMProx485USB
{
    public class MSO_Enrolement
    {
        private string dossier = "";

        public byte[] Template { get; private set; }

        /// <summary>The stand-in reader is always present.</summary>
        public static bool GetEtatEnroleur()
        {
            return true;
        }

        public void initGenericAcquisition()
        {
            Template = null;
        }

        public void CreateObject(string langue, string dossier)
        {
            this.dossier = dossier ?? "";
        }

        public void Enroll()
        {
            string fichier = Path.Combine(dossier, "Enrol.sag");
            Template = File.Exists(fichier) ? File.ReadAllBytes(fichier) : null;
        }
    }
}
