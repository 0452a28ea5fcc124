/*
 * Installation settings read by InstallationService.GetModel from the server.
 */
namespace OPTIMA_EE.Model
{
    public class InstallationInfo
    {
        public int CodeInstallation { get; set; }
        public int NombreEmpreinteMax { get; set; }
        public bool IsUpdateProcess { get; set; }
    }
}
