/*
 * Summary of the logged-in user, built by LoginService from LoginResponse.
 */
namespace OPTIMA_EE.Model
{
    public class Utilisateur
    {
        public string Name { get; set; }
        public int ProfilId { get; set; }
        public bool ADroitModification { get; set; }
    }
}
