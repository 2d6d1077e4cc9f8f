/*
 * Keeps each named entry in its own file: the first line holds the format version, the rest the
 * contents. A relative name is taken under Application.persistentDataPath. Writes are atomic and
 * each file is locked while it is read or written, as loads and saves come from worker threads.
 */
using System.Globalization;
using System.IO;
using Alsanor.Foundation.IO;
using Alsanor.Services.Core.Data;
using UnityEngine;

namespace Alsanor.Services.Core.Storage
{
    public class SbsFileStorage : ISbsStorage
    {
        private static readonly SbsContextLock FileLock = new SbsContextLock();

        public SbsRichData Load(string name)
        {
            var path = FullPath(name);
            return FileLock.With(path, () =>
            {
                if (!AtomicFile.ExistsAndRecoverFromAtomicWrite(path))
                {
                    return null;
                }

                var text = File.ReadAllText(path);
                var lineEnd = text.IndexOf('\n');
                var formatVersion = int.Parse(lineEnd < 0 ? text : text.Substring(0, lineEnd), CultureInfo.InvariantCulture);
                return new SbsRichData(lineEnd < 0 ? "" : text.Substring(lineEnd + 1), formatVersion);
            });
        }

        public void Save(string name, string contents, int format_version)
        {
            var path = FullPath(name);
            FileLock.With(path, () =>
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                AtomicFile.WriteAllTextAtomic(path, format_version.ToString(CultureInfo.InvariantCulture) + "\n" + contents);
            });
        }

        public void Save(string name, SbsRichData data)
        {
            Save(name, data.Data, data.FormatVersion);
        }

        public void Delete(string name)
        {
            var path = FullPath(name);
            FileLock.With(path, () =>
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            });
        }

        public bool Exists(string name)
        {
            var path = FullPath(name);
            return FileLock.With(path, () => AtomicFile.ExistsAndRecoverFromAtomicWrite(path));
        }

        private static string FullPath(string name)
        {
            return Path.GetFullPath(Path.Combine(Application.persistentDataPath, name));
        }
    }
}
