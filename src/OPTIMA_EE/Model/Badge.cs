/*
 * Badge record exchanged with the server, along with the fingerprint, custom field and paged
 * result types used with it. The server fills the numeric finger ids doigtEmpreinte1 and
 * doigtEmpreinte2. BadgeService then derives FingerPrint1 and FingerPrint2 from those ids and sets
 * Picture, so these members stay empty on a badge that has not passed through that step.
 */
using PRIDETRO;
using System;
using System.Collections.Generic;

namespace OPTIMA_EE.Model
{
    public class Badge
    {
   
        public long BadgeNumber { get; set; }
        
      
        public string Name { get; set; }

        public string Surname { get; set; }
 
        /// <summary>
        /// Fingers values as numbers; BadgeService builds a FingerPrint only for a value above 0.
        /// </summary>
        public int? doigtEmpreinte1 { get; set; }
        public int? doigtEmpreinte2 { get; set; }
      
        public FingerPrint FingerPrint1 { get; set; }
     
        public FingerPrint FingerPrint2 { get; set; }

        public long SerialNumber { get; set; }


        public int GroupeId { get; set; }
        public int StatusId { get; set; }
        
        public DateTime DateDebutValidite { get; set; }
        public DateTime DateFinValidite { get; set; }
        public List<int> SocieteIds { get; set; }
        public List<ChampInfoBadge> ChampInfoBadge { get; set; }
        private bool _estSélectionné = false;
        public string Picture { get; set ; }
        /// <summary>
        /// Only stores the flag and raises no change notification.
        /// </summary>
        public bool EstSélectionné
        {
            get
            {
                return _estSélectionné;
            }

            set
            {
                _estSélectionné = value;
            }
        }

    }

    public class FingerPrint
    {
        public long BadgeNumber { get; set; }
        public Fingers Finger { get; set; }
        public byte[] Template { get; set; }
    }

    public class ChampInfoBadge
    {
        public int ChampId { get; set; }
        public string Valeur { get; set; }
    }

    public class PageResult<T>
    {
        public IEnumerable<T> Result { get; set; }
        public long TotalCount { get; set; }
        public int PageCount { get; set; }
    }
}
