using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace Evnenor.Ehsip
{
    public static class JObjectExtensions
    {
        /// <summary>
        /// The object's top-level properties as API parameters: values in invariant form, a JSON
        /// null as an empty string.
        /// </summary>
        public static IDictionary<string, string> ToDictionary(this JObject jo)
        {
            var parameters = new Dictionary<string, string>();
            foreach (var property in jo.Properties())
            {
                var value = property.Value as JValue;
                parameters[property.Name] = value == null ? property.Value.ToString() : System.Convert.ToString(value.Value, CultureInfo.InvariantCulture) ?? string.Empty;
            }
            return parameters;
        }
    }
}
