/*
 * HTTP access to the server's /nancy/ API through WebClient with JSON bodies. InitializeHost must
 * run first: it stores the host and probes it, fixing the scheme that every later call uses. Each
 * call builds a new client and sends the current token in the Authorization header. Failures are
 * traced and raise OnDeconnexionService(true), except for Get on a 500 error or on the login model
 * endpoint. The non-generic Post swallows failures, while Post<T> and Delete rethrow them.
 */
using Newtonsoft.Json;
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using PRIDETRO;
using System.Net.Security;
using OPTIMA_EE.Model;
using System.Windows;

namespace OPTIMA_EE.Service
{
    /// <summary>
    /// WebClient whose requests use Timeout; InitializeHost uses it with 5 seconds.
    /// </summary>
    public class WebClientTimeout : WebClient
    {
        public TimeSpan Timeout { get; set; }

        protected override WebRequest GetWebRequest(Uri address)
        {
            var request = base.GetWebRequest(address);
            // A 5-second TimeSpan becomes a 5000 ms request timeout.
            request.Timeout = (int)Timeout.TotalMilliseconds;
            return request;
        }
    }
    public class OptimaApiService
    {
        /// <summary>
        /// Starts as https. The http fallback overwrites it, and it stays http for all later calls,
        /// even if the http probe also fails.
        /// </summary>
        private string _scheme = "https://";
        private string _host;
        /// <summary>
        /// Empty until login. It is sent as-is in the Authorization header, with no scheme prefix.
        /// </summary>
        private string _authorizationToken = string.Empty;

        /// <summary>
        /// Raised with true whenever a call fails, except in the cases Get excludes.
        /// </summary>
        public event Action<bool> OnDeconnexionService;

        internal string InitializeHost(string host)
        {
            _host = host;

            string today;
            try{

                // Essai en https
                using (var wc = new WebClientTimeout() { BaseAddress = $"{_scheme}{_host}/nancy/" , Timeout = TimeSpan.FromSeconds(5)})
                {
                    wc.Encoding = Encoding.UTF8;
                    today = wc.DownloadString(""); // Empty string is equivalent to hitting the base address, so it will work
                    // Only the exact body "OK" counts as success. Any other reply becomes an
                    // exception, which sends control to the http fallback.
                    if(today == "OK")
                    {
                        return _scheme;
                    }
                    else
                    {
                        throw new WebException($"Can't access with scheme {_scheme}");
                    }
                }
            }
            catch
            {
                // Plain http is tried only when config.ini allows it (autoriserHttp=1); otherwise
                // the https failure stands, so the login never travels unencrypted unasked.
                if (Tools.GetConfigByKey("autoriserHttp") != "1") throw;
                try
                {
                    // Essai en http
                    _scheme = "http://";
                    using (var wc = new WebClientTimeout() { BaseAddress = $"{_scheme}{_host}/nancy/", Timeout = TimeSpan.FromSeconds(5) })
                    {
                        wc.Encoding = Encoding.UTF8;
                        today = wc.DownloadString(""); // Empty string is equivalent to hitting the base address, so it will work
                        if (today == "OK")
                        {
                            return _scheme;
                        }
                        else
                        {
                            throw new WebException($"Can't access with scheme {_scheme}");
                        }
                    }
                }
                catch (Exception e)
                {
                    // An http failure reaches the caller with _scheme already set to http.
                    throw e;
                    
                }
            }
        }


        internal void SetAuthorizationToken(string token)
        {
            _authorizationToken = token;
        }

        internal string GetAuthorizationToken()
        {
            return _authorizationToken;
        }

        internal void ResetAuthorizationToken()
        {
            // Later requests carry an empty Authorization header.
            _authorizationToken = string.Empty;
        }


        /// <summary>
        /// Downloads the path relative to the base address and deserializes the JSON into T.
        /// </summary>
        internal T Get<T>(string api)
        {
            try
            {
                using (var wc = new WebClient() { BaseAddress = $"{_scheme}{_host}/nancy/" })
                {
                    wc.Encoding = Encoding.UTF8;
                    wc.Headers.Add("Authorization", _authorizationToken);
                    var result = wc.DownloadString(api);
                    return JsonConvert.DeserializeObject<T>(result);
                }
            }
            catch (Exception e)
            {
                TraceErreur.TracerErreur(e);
                // The check is on the message text: any message containing "500" yields default(T)
                // without raising the disconnection event.
                if (e.Message.Contains("500"))
                   return default(T);
                // A failure on the login model endpoint also yields default(T) silently. Every
                // other endpoint raises the event and rethrows.
                if (api != "optimaClient/identity/encodEnrol")
                {
                    OnDeconnexionService?.Invoke(true);
                    throw e;
                }
                return default(T);
            }
        }

        /// <summary>
        /// Failures are traced and the event is raised, but nothing is thrown, so callers cannot
        /// tell whether the post succeeded.
        /// </summary>
        internal void Post(string api, object request)
        {
            try
            {
                using (var wc = new WebClient() { BaseAddress = $"{_scheme}{_host}/nancy/" })
                {
                    wc.Encoding = Encoding.UTF8;
                    wc.Headers[HttpRequestHeader.ContentType] = "application/json";
                    wc.Headers.Add("Authorization", _authorizationToken);
                    var dataToSend = JsonConvert.SerializeObject(request);
                    wc.UploadString(api, dataToSend);
                }
            }
            catch (Exception ex)
            {
                TraceErreur.TracerErreur(ex);
                OnDeconnexionService?.Invoke(true);

            }
        }


        /// <summary>
        /// Serializes the request, POSTs it, and deserializes the reply into T. On failure it
        /// traces, raises the event and rethrows with the original stack.
        /// </summary>
        internal T Post<T>(string api, object request)
        {
            try
            {
               
                using (var wc = new WebClient() { BaseAddress = $"{_scheme}{_host}/nancy/" })
                {
                    wc.Encoding = Encoding.UTF8;
                    wc.Headers[HttpRequestHeader.ContentType] = "application/json";
                    wc.Headers.Add("Authorization", _authorizationToken);
                    var dataToSend = JsonConvert.SerializeObject(request);
                    var result = wc.UploadString(api, dataToSend);
                    return JsonConvert.DeserializeObject<T>(result);
                }
            }
            catch (Exception ex)
            {
                TraceErreur.TracerErreur(ex);
                OnDeconnexionService?.Invoke(true);
                throw;
            }
        }

        internal void Delete(string api)
        {
            try
            {

                using (var wc = new WebClient() { BaseAddress = $"{_scheme}{_host}/nancy/" })
                {
                    wc.Encoding = Encoding.UTF8;
                    wc.Headers[HttpRequestHeader.ContentType] = "application/json";
                    wc.Headers.Add("Authorization", _authorizationToken);
                    // Sends an HTTP DELETE with an empty body through UploadString.
                    wc.UploadString(api,"DELETE", "");
                }
            }
            catch (Exception ex)
            {
                TraceErreur.TracerErreur(ex);
                OnDeconnexionService?.Invoke(true);
                throw;
            }
        }
    }
}
