/*
 * A data object kept in a file (usually under Application.persistentDataPath) as JSON. Load reads it back,
 * or starts from a new T when the file is missing or unreadable; Write saves it atomically; Reset starts
 * over from a new T and saves that.
 */
using System;
using System.IO;
using Alsanor.Foundation.IO;
using Alsanor.Foundation.Json;
using UnityEngine;

namespace Alsanor.Utils
{
    public class PersistentData<T> where T : new()
    {
        private readonly string _path;

        public PersistentData(string path)
        {
            _path = path;
            data = new T();
        }

        public T data { get; private set; }

        public void Load()
        {
            try
            {
                T loaded = default(T);
                if (AtomicFile.ExistsAndRecoverFromAtomicWrite(_path))
                {
                    loaded = JSON.Deserialize<T>(File.ReadAllText(_path));
                }
                data = loaded != null ? loaded : new T();
            }
            catch (Exception e)
            {
                Debug.LogWarning("PersistentData: could not read " + _path + ", starting anew: " + e.Message);
                data = new T();
            }
        }

        public void Write()
        {
            try
            {
                AtomicFile.WriteAllTextAtomic(_path, JSON.Serialize(data));
            }
            catch (Exception e)
            {
                Debug.LogError("PersistentData: could not write " + _path + ": " + e.Message);
            }
        }

        public void Reset()
        {
            data = new T();
            Write();
        }
    }
}
