namespace Evnenor.MobileCore
{
    /// <summary>
    /// The app's private file storage, given by the platform.
    /// </summary>
    public interface IFileSystem
    {
        string PersonalFolderPath { get; }
        void DeleteFile(string path);
        bool FileExists(string path);
        byte[] ReadFile(string path);
        void SaveToFile(string path, byte[] data);
    }
}
