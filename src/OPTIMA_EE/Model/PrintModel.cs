/*
 * Print template record as exchanged by PrintModelService.
 */
using PRIDETRO;
using System;
using System.Collections.Generic;

namespace OPTIMA_EE.Model
{
    public class PrintModel
    {
        public int ModeleId { get; set; }
        
        public int Orientation { get; set; }

        public string Libelle { get; set; }

        public string Fichier { get; set; }
        /// <summary>
        /// Computed once per process: the common application data folder followed by
        /// \Modeles\Modeles.
        /// </summary>
        private static readonly string _repertoireModeles = $"{Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)}\\Modeles\\Modeles";
        public static string RepertoireModeles => _repertoireModeles;
        public List<int> SocieteIds { get; set; }
    }
}
