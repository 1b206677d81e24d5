namespace Evnenor.Ehsip.Models.Common
{
    /// <summary>
    /// Builds the ids users see: the module prefix followed by the server's id.
    /// </summary>
    public static class CommonService
    {
        public const string CommunicationPrefix = "CC-";

        public const string IncidentReportsPrefix = "IR-";

        public static string PrefixModuleID(string id, string prefix)
        {
            return prefix + id;
        }
    }
}
