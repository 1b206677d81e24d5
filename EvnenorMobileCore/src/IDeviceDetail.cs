namespace Evnenor.MobileCore
{
    /// <summary>
    /// Details of the device and of the installed app, given by the platform.
    /// </summary>
    public interface IDeviceDetail
    {
        double Density { get; }
        int ScreenWidth { get; }
        int ScreenHeight { get; }
        string Manufacturer { get; }
        string OperatingSystem { get; }
        string HardwareVersion { get; }
        string FirmwareVersion { get; }
        string AppVersion { get; }
    }
}
