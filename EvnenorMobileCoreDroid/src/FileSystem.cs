/*
 * Implements IFileSystem over System.IO. The personal folder path is resolved once in the
 * constructor. Every other member passes its path straight to the matching File method, so callers
 * see System.IO's behavior and exceptions unchanged.
 */
using System;
using System.IO;

namespace Evnenor.MobileCore.Droid
{
    public class FileSystem : IFileSystem
    {
        private string _personalPath;

        public FileSystem()
        {
            Init();
        }

        private void Init()
        {
            // On Xamarin.Android, Personal resolves to the app's private files directory.
            _personalPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        }

        public string PersonalFolderPath
        {
            get { return _personalPath; }
        }

        public void DeleteFile(string path)
        {
            File.Delete(path);
        }

        public bool FileExists(string path)
        {
            return File.Exists(path);
        }

        public DateTime GetLastWriteTime(string path)
        {
            return File.GetLastWriteTime(path);
        }

        public byte[] ReadFile(string path)
        {
            return File.ReadAllBytes(path);
        }

        public void SaveToFile(string path, byte[] data)
        {
            // Creates the file or overwrites an existing one entirely.
            File.WriteAllBytes(path, data);
        }
    }
}
