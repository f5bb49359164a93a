/*
 * Keeps items in memory by key and writes them to one file as a list with DataContractSerializer,
 * reading them back in LoadFromFile. Lookups treat an expired item as missing, though it stays in
 * the dictionary until the next load or save filters it out. Loading replaces the whole in-memory
 * contents, so an item added before LoadFromFile is lost.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;

namespace gardaLia.Helpers
{
    /// <summary>
    /// A keyed cache kept in a file between sessions. Expired items count as absent and are not
    /// loaded or saved.
    /// </summary>
    public class PersistedCache<T>
    {
        private static readonly DataContractSerializer Serializer = new DataContractSerializer(typeof(List<PersistedCacheItem<T>>));

        private readonly string path;

        private readonly Dictionary<string, PersistedCacheItem<T>> items = new Dictionary<string, PersistedCacheItem<T>>();

        public PersistedCache(string path)
        {
            this.path = path;
        }

        public void Add(PersistedCacheItem<T> item)
        {
            // A null item or key is ignored, and a second item with the same key replaces the
            // first.
            if (item?.Key != null)
                items[item.Key] = item;
        }

        public bool Contains(string key)
        {
            return GetPersistedItem(key) != null;
        }

        public PersistedCacheItem<T> GetPersistedItem(string key)
        {
            if (key != null && items.TryGetValue(key, out PersistedCacheItem<T> item) && !item.IsExpired)
                return item;
            return null;
        }

        /// <summary>
        /// A missing or unreadable file leaves the cache empty.
        /// </summary>
        public void LoadFromFile()
        {
            // Cleared before reading and again on any error, so the cache never holds a mix of old
            // and partly read items.
            items.Clear();
            try
            {
                if (!File.Exists(path))
                    return;
                using (FileStream stream = File.OpenRead(path))
                {
                    foreach (PersistedCacheItem<T> item in (List<PersistedCacheItem<T>>)Serializer.ReadObject(stream))
                        if (!item.IsExpired)
                            Add(item);
                }
            }
            catch (Exception)
            {
                items.Clear();
            }
        }

        public void SaveToFile()
        {
            // Only I/O and access errors are swallowed here. Other exceptions, such as a
            // serialization failure, still reach the caller.
            try
            {
                // The containing folder is created when it is missing, and File.Create overwrites
                // any earlier file.
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                using (FileStream stream = File.Create(path))
                {
                    // Expired items are left out, so the file holds only items that were still
                    // valid at save time.
                    Serializer.WriteObject(stream, items.Values.Where(item => !item.IsExpired).ToList());
                }
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }
}
