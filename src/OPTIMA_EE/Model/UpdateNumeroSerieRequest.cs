/*
 * Posted by BadgeService.UpdateNumeroSerieBadge with badge number, serial number and encoded flag.
 */
namespace OPTIMA_EE.Model
{
    public class UpdateNumeroSerieRequest
    {
        public long NumeroBadge { get; internal set; }
        public long NumeroSerie { get; internal set; }
        public bool EstEncoder { get; internal set; }   
    }
}
