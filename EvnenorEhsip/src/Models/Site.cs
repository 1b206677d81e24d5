/*
 * Named site that belongs to a Division. It can fetch the site's divisional leads and regional
 * managers through MobileApiContext.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;


namespace Evnenor.Ehsip.Models
{
    public class Site : NamedEntity
    {
        public Division Division { get; set; }

        public async Task<List<User>> GetDivisionalLeadsAsync()
        {
            List<User> divisionalLeads = new List<User>();
            // A non-positive Id skips the API call and returns the empty list created above.
            // Otherwise the awaited result replaces that list.
            if(Id > 0)
            {
                divisionalLeads = await MobileApiContext.Sites.GetDivisionLeadersAsync(Id);
            }
            return divisionalLeads;
        }

        public async Task<List<User>> GetRegionalManagersAsync()
        {
            List<User> regionalManagers = new List<User>();
            if(Id > 0)
            {
                regionalManagers = await MobileApiContext.Sites.GetRegionalManagersAsync(Id);
            }
            return regionalManagers;
        }

    }
}
