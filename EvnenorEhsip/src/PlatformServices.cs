using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices;

namespace Evnenor.Ehsip
{
    /// <summary>
    /// Signs the user in with the identity provider.
    /// </summary>
    public interface IAuthenticator
    {
        Task<MobileServiceUser> Authenticate();

        void ClearCookies();
    }

    /// <summary>
    /// Sends analytics hits.
    /// </summary>
    public interface IGaService
    {
        void TrackAppEvent(string category, string action, string label);

        void TrackAppPage(string pageName);

        void TrackAppException(string message, bool isFatal);
    }

    /// <summary>
    /// Scales an image to fit the given size.
    /// </summary>
    public interface IImageResizer
    {
        byte[] Resize(byte[] imageData, float width, float height);
    }

    /// <summary>
    /// The platform's push notification service.
    /// </summary>
    public interface IPushNotifications
    {
    }

    /// <summary>
    /// What the background uploaders are handed: the saved report file and the user to send it as.
    /// </summary>
    public class IncidentBackgroundUploaderJobInfo
    {
        public string IncidentFileName { get; set; }

        public MobileServiceUser MobileServiceUser { get; set; }
    }
}
