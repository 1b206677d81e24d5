/*
 * A named entity carrying a list of nullable short site ids.
 */
using System.Collections.Generic;

namespace Evnenor.Ehsip.Models
{
    public class CityCountry : NamedEntity
    {
        public List<short?> SiteIds { get; set; }
    }
}
