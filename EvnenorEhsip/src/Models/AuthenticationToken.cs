/*
 * Holds an access token read from JSON, with Expires mapped from the ".expires" property.
 */
using System;
using Newtonsoft.Json;

namespace Evnenor.Ehsip.Models
{
	public class AuthenticationToken
	{
        public string Guid { get; set; }

		public string Access_Token { get; set; }

        public string Token_Type { get; set; }

		[JsonProperty(".expires")]
        public DateTime Expires { get; set; }
	}
}
