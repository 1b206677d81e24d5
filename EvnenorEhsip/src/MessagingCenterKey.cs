/*
 * Supplies two constant string keys; each property returns text identical to its own name.
 */
namespace Evnenor.Ehsip
{
    public static class MessagingCenterKey
    {
        public static string StartEmployeeIncidentBackgroundUploader => "StartEmployeeIncidentBackgroundUploader";
        public static string StartAnonymousIncidentBackgroundUploader => "StartAnonymousIncidentBackgroundUploader";
    }
}
