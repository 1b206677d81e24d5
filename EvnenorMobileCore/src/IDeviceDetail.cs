namespace Evnenor.MobileCore
{
    /// <summary>
    /// Details of the device and of the installed app, given by the platform.
    /// </summary>
    public interface IDeviceDetail
    {
        string AppVersion { get; }
    }
}
