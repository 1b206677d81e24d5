/*
 * Thin IFileSystem wrapper, registered for Xamarin.Forms, that passes shared-code file calls
 * straight to System.IO. It also exposes the personal folder path, read once at construction.
 * Paths are not checked here, so System.IO exceptions reach the caller unchanged.
 */
using System;
using Evnenor.MobileCore;
using System.IO;

using Xamarin.Forms;


[assembly: Xamarin.Forms.Dependency(typeof(Evnenor.Ehsip.Droid.FileSystem))]

namespace Evnenor.Ehsip.Droid
{
	public class FileSystem : IFileSystem
	{
		string _personalPath;

		public FileSystem()
		{
			Init();
		}

		void Init()
		{
			_personalPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
		}

		public string PersonalFolderPath
		{
			get
			{
				return _personalPath;
			}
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

        /// <summary>
        /// WriteAllBytes creates the file, or overwrites an existing one completely.
        /// </summary>
        public void SaveToFile(string path, byte[] data)
        {
            File.WriteAllBytes(path, data);
        }
    }
}
