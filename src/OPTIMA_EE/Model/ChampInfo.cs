/*
 * Custom field id and label, as listed by BadgeService.GetChampInfos.
 */
namespace OPTIMA_EE.Model
{
    public class ChampInfo
    {
        public int ChampId { get; set; }
        public string Libelle { get; set; }
    }
}
