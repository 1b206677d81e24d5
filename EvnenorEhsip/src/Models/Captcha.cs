/*
 * Pairs a captcha identifier with a stream of image data.
 */
using System.IO;

namespace Evnenor.Ehsip.Models
{
	public class Captcha
	{
		public string UniqueId { get; set; }

		public Stream ImageData { get; set; }
	}
}
