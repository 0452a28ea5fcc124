/*
 * Entry with an index, a label and company ids, read by
 * BadgeService.GetPlagesHorairesUtilisateurs.
 */
using System.Collections.Generic;

namespace OPTIMA_EE.Model
{
    public class PlageHoraire
    {
        public int IndexPlage { get; set; }
        public string Libelle { get; set; }
        public List<int> SociétésId { get; set; }
    }
}
