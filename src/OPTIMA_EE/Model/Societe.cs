/*
 * Company with an id, a label and a selection flag.
 */
using PRIDETRO;

namespace OPTIMA_EE.Model
{
    public class Societe
    {
        public int SocieteId { get; set; }
        public string Libelle { get; set; }
        private bool _estSélectionnée = false;
        /// <summary>
        /// Only stores the flag and raises no change notification.
        /// </summary>
        public bool EstSélectionnée
        {
            get
            {
                return _estSélectionnée;
            }

            set
            {
                _estSélectionnée = value;
            }
        }
    }
}
