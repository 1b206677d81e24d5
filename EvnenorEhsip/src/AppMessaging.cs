using Xamarin.Forms;

namespace Evnenor.Ehsip
{
    /// <summary>
    /// App-wide messages.
    /// </summary>
    public static class AppMessaging
    {
        public const string AuthenticationExpired = "AuthenticationExpired";

        /// <summary>
        /// Tells the app that the session could not be renewed and the user must sign in again.
        /// </summary>
        public static void AuthenticationExpiredSend()
        {
            MessagingCenter.Send(Application.Current, AuthenticationExpired);
        }
    }
}
