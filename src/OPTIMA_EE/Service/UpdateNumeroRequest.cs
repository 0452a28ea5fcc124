/*
 * Old and new badge numbers posted by BadgeService.ChangedBadgeId.
 */
namespace OPTIMA_EE.Service
{
    internal class UpdateNumeroRequest
    {
        public long BadgeNumberOld { get; set; }
        public long BadgeNumberNew { get; set; }
    }
}
