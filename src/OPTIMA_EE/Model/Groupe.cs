/*
 * Badge group with its label and a single company id.
 */
namespace OPTIMA_EE.Model
{
    public class Groupe
    {
        public int GroupeId { get; set; }
        public string Libelle { get; set; }
        public int SocieteId { get; set; }
    }
}
