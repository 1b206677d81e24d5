using System;
using System.Collections.Generic;

namespace Evnenor.Ehsip.Models
{
    /// <summary>
    /// Action name plus a string dictionary. The constructor makes Payload an empty dictionary, but
    /// its setter can still replace it.
    /// </summary>
    public class NotificationPayload
    {
        public NotificationPayload()
        {
            Payload = new Dictionary<string, string>();
        }

        public string Action { get; set; }
        public Dictionary<string, string> Payload { get; set; }
    }
}
