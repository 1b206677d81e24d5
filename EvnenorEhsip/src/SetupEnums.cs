namespace Evnenor.Ehsip
{
    /// <summary>
    /// The server set-up the app is built for, shown in the diagnostic info.
    /// </summary>
    public enum EndpointSetupEnum
    {
        Production
    }

    /// <summary>
    /// The telemetry set-up the app is built for, shown in the diagnostic info.
    /// </summary>
    public enum TelemetrySetupEnum
    {
        Production
    }
}
