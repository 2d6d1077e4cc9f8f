/*
 * Wraps a current store and a legacy store so that saved data moves to the current store the first
 * time it is loaded. Writes go only to the current store, while Exists and Delete check both
 * stores.
 */
using Alsanor.Services.Core.Data;

namespace Alsanor.Services.Core.Storage
{
    public class SbsMigratingStorage : ISbsStorage
    {
        private readonly ISbsStorage _storage;
        private readonly ISbsStorage _legacyStorage;
        public SbsMigratingStorage(ISbsStorage storage, ISbsStorage legacyStorage)
        {
            _storage = storage;
            _legacyStorage = legacyStorage;
        }

        public SbsRichData Load(string name)
        {
            if (_storage.Exists(name))
            {
                return _storage.Load(name);
            }
            
            if (_legacyStorage.Exists(name))
            {
                // The data is copied before it is deleted, so a failed save leaves the legacy data
                // in place for the next load.
                _storage.Save(name, _legacyStorage.Load(name));
                _legacyStorage.Delete(name);
            }

            // When neither store has the name, the result is whatever the current store's Load
            // returns for a missing name.
            return _storage.Load(name);
        }

        public void Save(string name, string contents, int format_version)
        {
            _storage.Save(name, contents, format_version);
        }

        public void Save(string name, SbsRichData data)
        {
            _storage.Save(name, data);
        }

        public void Delete(string name)
        {
            _storage.Delete(name);
            // Deleting from both stores stops a later Load from migrating a legacy copy back.
            _legacyStorage.Delete(name);
        }

        public bool Exists(string name)
        {
            return _storage.Exists(name) || _legacyStorage.Exists(name);
        }
    }

}
