/*
 * App-wide static state: one shared API service, plus the host, host name and scheme that
 * FormStart sets.
 */
using OPTIMA_EE.Service;

namespace OPTIMA_EE
{
    public static class OptimaEEContext
    {
        public static string Host { get; set; }
        public static string HostName { get; set; }
        public static string Scheme { get; set; }
        public static OptimaApiService Api { get; } = new OptimaApiService();
    }
}
