namespace Evnenor.MobileCore
{
    /// <summary>
    /// What the core library reads from the running application.
    /// </summary>
    public interface IMobileApp
    {
        bool IsNetworkReachable { get; set; }

        string CryptoPassword { get; }

        byte[] CryptoSalt { get; }
    }
}
