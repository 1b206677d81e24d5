/*
 * Stores single objects and lists of objects as encrypted JSON files in the app's personal folder,
 * one file per type key, and serves lists through a read-through cache. EntityManager forwards
 * every call to one CacheDatabase created in its static constructor. That class derives each file
 * name from the type name, and all its reads, writes and deletes take the same static lock. Writes
 * and deletes run as tasks, so callers must await them before reading the same type back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Evnenor.Ehsip.Models;
using Newtonsoft.Json;

namespace Evnenor.Ehsip.Storage
{
    public static class EntityManager
    {
        static CacheDatabase s_CacheContext;

        static EntityManager()
        {
            s_CacheContext = new CacheDatabase();
        }

        /// <summary>
        /// Deletes the file holding the single object of type T; a cached list of T uses a
        /// different file and is left in place.
        /// </summary>
        public static async Task ClearEntity<T>()
        {
            await s_CacheContext.ClearEntity<T>();
        }

        /// <summary>
        /// Overwrites any object of the same type already stored, since only one object per type T
        /// is kept.
        /// </summary>
        public static async Task SaveEntity<T>(T entity) where T : class
        {
            if(entity == null)
            {
                throw new ArgumentException(nameof(entity));
            }

            await s_CacheContext.InsertEntity(entity);
        }

        /// <summary>
        /// Reads synchronously under the lock and returns null when nothing is stored or the
        /// decrypted text is blank.
        /// </summary>
        public static T GetEntity<T>() where T : class
        {
            return s_CacheContext.GetEntity<T>();
        }

        public static async Task<List<T>> ExecuteCache<T>(Func<Task<List<T>>> method) where T : class, IEntity, new()
        {
            return await ExecuteCache(method, null);
        }

        /// <summary>
        /// Reads the cached list for T and narrows it by filter. Only when that leaves nothing does
        /// it call method and replace the cache file with the whole fetched list. For example, with
        /// Site ids 1 and 2 cached and a filter for id 3, the filter leaves none, so method runs,
        /// its full result overwrites the cache, and the filtered result is returned. An empty
        /// cached list triggers a fetch on every call.
        /// </summary>
        public static async Task<List<T>> ExecuteCache<T>(Func<Task<List<T>>> method, Func<T, bool> filter) where T : class, IEntity, new()
        {
            if (method == null)
                throw new ArgumentNullException(nameof(method));

            var result = s_CacheContext.GetCache<T>();

            if (result != null && filter != null)
                result = result.Where(filter).ToList();

            if (result == null || result.Count() == 0)
            {
                result = await method();

                // Awaited so the file is written before this type's cache is next read.
                await s_CacheContext.InsertCache<T>(result);
            }

            // Throws if method returns null. A fetched list is filtered too, so only matches are
            // returned.
            return filter == null ? result.ToList() : result.Where(filter).ToList();
        }

        static string CreateCacheKey<T>(params T[] keys)
        {
            var builder = new StringBuilder();

            foreach (var key in keys)
            {
                builder.AppendFormat(CultureInfo.InvariantCulture, "_{0}", key);
            }

            return builder.ToString();
        }

        class CacheDatabase
        {
            /// <summary>
            /// Static, so every instance and every type share one lock, and file operations in this
            /// class run one at a time.
            /// </summary>
            static object s_SyncRoot = new object();

            public CacheDatabase()
            {

            }

            // removes and entity of some type - useful for "logouts"
            public Task ClearEntity<T>()
            {
                // StartNew runs the deletion on the thread pool, and the returned task completes
                // once the file is removed or found absent.
                return Task.Factory.StartNew(() =>
                {
                    lock(s_SyncRoot)
                    {
                        var fileName = GetStorageFileName(typeof(T).Name);
                        var filePath = Path.Combine(App.FileSystem.PersonalFolderPath, fileName);

                        if(App.FileSystem.FileExists(filePath))
                        {
                            App.FileSystem.DeleteFile(filePath);
                        }
                    }
                });
            }

            public T GetEntity<T>()
            {
                T result = default(T);

                lock (s_SyncRoot)
                {
                    var fileName = GetStorageFileName(typeof(T).Name);
                    var filePath = Path.Combine(App.FileSystem.PersonalFolderPath, fileName);

                    if (App.FileSystem.FileExists(filePath))
                    {
                        var decryptedContent = CryptoTools.DecryptAes(App.FileSystem.ReadFile(filePath));

                        // Blank decrypted text counts as no stored object and is not deserialized.
                        result = string.IsNullOrWhiteSpace(decryptedContent) ? default(T) : JsonConvert.DeserializeObject<T>(decryptedContent);
                    }
                }

                return result;
            }

            /// <summary>
            /// The entity is serialized to JSON and then encrypted, so reading it back must decrypt
            /// and then deserialize as the same type T.
            /// </summary>
            public Task InsertEntity<T>(T entity)
            {
                return Task.Factory.StartNew(() =>
                {
                    lock (s_SyncRoot)
                    {
                        var encryptedContent = CryptoTools.EncryptAes(JsonConvert.SerializeObject(entity));
                        var fileName = GetStorageFileName(typeof(T).Name);
                        var filePath = Path.Combine(App.FileSystem.PersonalFolderPath, fileName);

                        App.FileSystem.SaveToFile(filePath, encryptedContent);
                    }
                });
            }

            /// <summary>
            /// The key is List`1 followed by the type name, because typeof(List&lt;&gt;).Name is
            /// List`1, so a Site list lives in a different file from a single stored Site. Returns
            /// null when no file exists and an empty list when the content is blank; ExecuteCache
            /// treats both the same.
            /// </summary>
            public List<T> GetCache<T>() where T : IEntity, new()
            {
                List<T> results = null;
                lock (s_SyncRoot)
                {
                    var fileName = GetStorageFileName(typeof(List<>).Name + (typeof(T).Name));
                    var filePath = Path.Combine(App.FileSystem.PersonalFolderPath, fileName);

                    if (App.FileSystem.FileExists(filePath))
                    {
                        var decryptedContent = CryptoTools.DecryptAes(App.FileSystem.ReadFile(filePath));

                        results = string.IsNullOrWhiteSpace(decryptedContent) ? new List<T>() : JsonConvert.DeserializeObject<List<T>>(decryptedContent);
                    }
                }
                return results;
            }

            public Task InsertCache<T>(List<T> values)
            {
                return Task.Factory.StartNew(() =>
                {
                    lock (s_SyncRoot)
                    {
                        var encryptedContent = CryptoTools.EncryptAes(JsonConvert.SerializeObject(values));
                        var fileName = GetStorageFileName(typeof(List<>).Name + (typeof(T).Name));
                        var filePath = Path.Combine(App.FileSystem.PersonalFolderPath, fileName);

                        App.FileSystem.SaveToFile(filePath, encryptedContent);
                    }
                });
            }

            /// <summary>
            /// The name is the hex form of the hash of the key plus .jdb, so the same key always
            /// maps to the same file.
            /// </summary>
            static string GetStorageFileName(string key)
            {
                return ToHexString(CryptoTools.CreateMd5Hash(key)) + ".jdb";
            }

            /// <summary>
            /// Each byte becomes two uppercase hex digits; for example, 10 becomes 0A and 255
            /// becomes FF.
            /// </summary>
            static string ToHexString(byte[] bytes)
            {
                var builder = new StringBuilder();

                foreach (var t in bytes)
                {
                    builder.Append(t.ToString("X2"));
                }

                return builder.ToString();
            }

			static string FromHexString(string hexString) {
				var bytes = new byte[hexString.Length / 2];

				for (int i = 0; i < bytes.Length; i++) {
					bytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);
				}

				return System.Text.Encoding.UTF8.GetString(bytes, 0, bytes.Length);
			}
        }
    }
}
