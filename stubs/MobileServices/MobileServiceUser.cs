// Stand-in for the Azure Mobile Apps client (Microsoft.WindowsAzure.MobileServices): the signed-in user
// that the client sends as X-ZUMO-AUTH. Plain get/set properties so that Newtonsoft can save and restore it.

namespace Microsoft.WindowsAzure.MobileServices
{
    public class MobileServiceUser
    {
        public MobileServiceUser(string userId)
        {
            UserId = userId;
        }

        public string UserId { get; set; }

        public string MobileServiceAuthenticationToken { get; set; }
    }
}
