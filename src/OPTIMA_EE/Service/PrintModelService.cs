/*
 * Print template management on the server. It lists records, adds or updates them, and deletes
 * them. Template XML travels as text wrapped in StringData.
 */
using OPTIMA_EE.Model;
using PRIDETRO;
using System.Collections.Generic;
using System.Xml.Linq;

namespace OPTIMA_EE.Service
{
    public class PrintModelService
    {
        private readonly OptimaApiService _api;

        public PrintModelService(OptimaApiService api)
        {
            _api = api;
        }

        internal List<PrintModel> GetModeles()
        {
            return _api.Get<List<PrintModel>>("optimaClient/printModele");
        }

        /// <summary>
        /// Sends the XML's text and returns the Data string from the server's reply.
        /// </summary>
        internal string UploadModele(XElement objets)
        {
            var request = new StringData { Data = objets.ToString() } ;
            var response = _api.Post<StringData>("optimaClient/printModele/Upload", request);
            return response.Data;
        }

        /// <summary>
        /// Data is parsed as XML, so a reply that is not well-formed makes XElement.Parse throw.
        /// </summary>
        internal XElement GetModele(string fileName)
        {
            var result = _api.Get<StringData>("optimaClient/printModele/" + fileName);
            return XElement.Parse(result.Data);
        }

        internal bool AddOrUpdateModele(PrintModel modele)
        {
            return _api.Post<bool>("optimaClient/printModele/AddOrUpdateModele", modele);
        }

        /// <summary>
        /// Deletion is a POST carrying the whole record, not an HTTP DELETE.
        /// </summary>
        internal bool DeleteModele(PrintModel modele)
        {
            return _api.Post<bool>("optimaClient/printModele/DeleteModele", modele);
        }
    }
}
