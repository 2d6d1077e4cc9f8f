/*
 * Keeps one entry per path, pairing an etag (the Key) with the response data (the Value), in a
 * dictionary that lives only as long as the instance.
 */
using System.Collections.Generic;

namespace Alsanor.CoreServices.Utilities.RequestCache
{
    /// <summary>
    /// Stores etag and data in memory. This class is not persistent.
    /// </summary>
    public class InMemoryStorageStrategy : IStorageStrategy
    {
        private Dictionary<string, KeyValuePair<string, string>> _storage;

        public InMemoryStorageStrategy()
        {
            _storage = new Dictionary<string, KeyValuePair<string, string>>();
        }

        /// <summary>
        /// Overwrites any earlier entry for the path.
        /// </summary>
        public void Store(string path, string data, string etag)
        {
            _storage[path] = new KeyValuePair<string, string>(etag, data);;
        }

        public bool HasValue(string path)
        {
            return _storage.ContainsKey(path);
        }

        public void RemoveValue(string path)
        {
            _storage.Remove(path);
        }

        public string GetValue(string path)
        {
            // A missing path returns null, the same value as stored null data.
            if (!HasValue(path)) return null;
            return _storage[path].Value;
        }

        public void SetEtagForPath(string path, string eTag)
        {
            // Only an existing entry is updated; for an unknown path nothing is stored, so Store
            // must come first.
            if (HasValue(path))
            {
                _storage[path] = new KeyValuePair<string, string>(eTag, _storage[path].Value);
            }
        }

        public string GetEtagForPath(string path)
        {
            if (!HasValue(path)) return null;
            return _storage[path].Key;
        }

        public void Clear()
        {
            // Replaces the dictionary rather than emptying it.
            _storage = new Dictionary<string, KeyValuePair<string, string>>();
        }
    }
}
