/*
 * Reads the installation settings from the server through the shared OptimaApiService. On a 500
 * reply, Get yields null instead of a model.
 */
using OPTIMA_EE.Model;
using Newtonsoft.Json;
using PRIDETRO;

namespace OPTIMA_EE.Service
{
    public class InstallationService
    {
        private readonly OptimaApiService _api;

        public InstallationService(OptimaApiService api)
        {
            _api = api;
        }

        internal InstallationInfo GetModel()
        {
            return _api.Get<InstallationInfo>("optimaClient/encodEnrol/Installation");
        }
    }
}
