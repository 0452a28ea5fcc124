/*
 * Request body for adding badges in bulk, each item carrying a badge number, a group and its
 * company ids.
 */
using System.Collections.Generic;

namespace OPTIMA_EE.Model
{
    public class AddBadgesRequest
    {
        public List<AddBadgeItem> Badges { get; set; } = new List<AddBadgeItem>();
    }

    public class AddBadgeItem
    {
        public long NumeroBadge { get; internal set; }
        public int GroupeId { get; internal set; }
        public List<int> SocieteIds { get; internal set; }
    }
}
