/*
 * Puts every name under one base folder and hands it on to the wrapped storage.
 */
using System.IO;
using Alsanor.Services.Core.Data;

namespace Alsanor.Services.Core.Storage
{
    /// <summary>
    /// Each call passes through unchanged except for the name, which is joined to _basePath with
    /// Path.Combine. The wrapped storage therefore sees only combined names.
    /// </summary>
    public class SbsBasePathStorage : ISbsStorage
    {
        private readonly string _basePath;
        private readonly ISbsStorage _storage;

        public SbsBasePathStorage(string basePath, ISbsStorage storage)
        {
            _basePath = basePath;
            _storage = storage;
        }

        public SbsRichData Load(string name)
        {
            // Base "saves" with name "user" gives "saves" plus the platform separator plus "user".
            // A rooted name replaces the base entirely, and a null base or name throws
            // ArgumentNullException.
            return _storage.Load(Path.Combine(_basePath, name));
        }

        public void Save(string name, string contents, int format_version)
        {
            _storage.Save(Path.Combine(_basePath, name), contents, format_version);
        }

        public void Save(string name, SbsRichData data)
        {
            _storage.Save(Path.Combine(_basePath, name), data);
        }

        public void Delete(string name)
        {
            _storage.Delete(Path.Combine(_basePath, name));
        }

        public bool Exists(string name)
        {
            return _storage.Exists(Path.Combine(_basePath, name));
        }
    }
}
