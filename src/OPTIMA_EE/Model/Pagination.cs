/*
 * Paging, sorting and search query that BadgeService.GetBadges posts.
 */
using System;

namespace OPTIMA_EE.Model
{
    public class Pagination
    {
        public string[] SortBy { get; set; }
        private string _term;
        public string Term { get => _term;
            // Strips every double quote and maps null to an empty string, so a"b becomes ab.
            set => _term = value?.Replace("\"", "") ?? "";
        }
        public int Page { get; set; } = 1;
        public int RowsPerPage = 50;
    }
}
