namespace Evnenor.MobileCore
{
    /// <summary>
    /// What the core library reads from the running application.
    /// </summary>
    public interface IMobileApp
    {
        bool IsNetworkRechable { get; set; }

        string CryptoPassword { get; }

        byte[] CryptoSalt { get; }
    }
}
