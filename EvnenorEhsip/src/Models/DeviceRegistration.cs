/*
 * Device handle and platform. Tags builds a fresh one-element array holding "ALL" on every read
 * and has no setter.
 */
using System.Collections.Generic;

namespace Evnenor.Ehsip.Models
{
    public class DeviceRegistration
    {
        public string Platform { get; set; }
        public string Handle { get; set; }
        public string[] Tags { get { return new List<string>() { "ALL" }.ToArray(); } }
    }
}
