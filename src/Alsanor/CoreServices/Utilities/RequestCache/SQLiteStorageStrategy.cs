/*
 * Keeps the request cache across runs in one file under Application.persistentDataPath: the rows
 * of the Requests table (RequestData: path, ETag, body, last use) are all held in memory and the
 * whole file is rewritten after each change. A file that cannot be read starts an empty cache.
 * Entries follow InMemoryStorageStrategy: SetEtagForPath only updates a stored path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Alsanor.CoreServices.Utilities.RequestCache
{
    public class SQLiteStorageStrategy : IStorageStrategy
    {
        private readonly string _file;
        private readonly Dictionary<string, RequestData> _rows = new Dictionary<string, RequestData>();

        public SQLiteStorageStrategy(string databaseFile)
        {
            // Relative names resolve under persistentDataPath; a later Save writes to this same
            // full path.
            _file = Path.Combine(Application.persistentDataPath, databaseFile);
            try
            {
                if (File.Exists(_file))
                {
                    using (var reader = new BinaryReader(File.OpenRead(_file)))
                    {
                        // The layout is an Int32 row count, then per row a length-prefixed path, a
                        // flagged ETag, a flagged body and Int64 ticks. One row "/a" with no ETag
                        // and body "x" takes 4 + 3 + 1 + 3 + 8 = 19 bytes.
                        for (var count = reader.ReadInt32(); count > 0; count--)
                        {
                            var row = new RequestData {Path = reader.ReadString(), Etag = ReadNullable(reader), Resource = ReadNullable(reader), LastUsed = reader.ReadInt64()};
                            // If a path appears twice in the file, the later row wins.
                            _rows[row.Path] = row;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // A truncated or corrupt file can throw after some rows were already added.
                // Clearing drops those as well, so a bad file always gives an empty cache, never a
                // partial one.
                _rows.Clear();
            }
        }

        public void Store(string path, string data, string etag)
        {
            lock (_rows)
            {
                // The whole row is replaced, so an earlier ETag is dropped even when etag is null.
                // A null path throws from the dictionary.
                _rows[path] = new RequestData {Path = path, Resource = data, Etag = etag, LastUsed = DateTime.UtcNow.Ticks};
                Save();
            }
        }

        public bool HasValue(string path)
        {
            lock (_rows)
            {
                return _rows.ContainsKey(path);
            }
        }

        public void RemoveValue(string path)
        {
            lock (_rows)
            {
                // The file is rewritten only when a row was actually removed.
                if (_rows.Remove(path))
                {
                    Save();
                }
            }
        }

        public string GetValue(string path)
        {
            lock (_rows)
            {
                RequestData row;
                if (!_rows.TryGetValue(path, out row))
                {
                    return null;
                }
                // No Save follows, so a read never rewrites the file.
                row.LastUsed = DateTime.UtcNow.Ticks;
                return row.Resource;
            }
        }

        public void SetEtagForPath(string path, string eTag)
        {
            lock (_rows)
            {
                RequestData row;
                // An unknown path is ignored, so an ETag is never kept without a body.
                if (_rows.TryGetValue(path, out row))
                {
                    row.Etag = eTag;
                    Save();
                }
            }
        }

        public string GetEtagForPath(string path)
        {
            lock (_rows)
            {
                RequestData row;
                return _rows.TryGetValue(path, out row) ? row.Etag : null;
            }
        }

        public void Clear()
        {
            lock (_rows)
            {
                _rows.Clear();
                // The file written here holds only a count of 0.
                Save();
            }
        }

        private void Save()
        {
            // The rows go to a temp file first. If writing throws, the old file is left untouched
            // and the exception reaches the caller of the public method.
            var temp = _file + ".tmp";
            using (var writer = new BinaryWriter(File.Create(temp)))
            {
                writer.Write(_rows.Count);
                foreach (var row in _rows.Values)
                {
                    writer.Write(row.Path);
                    WriteNullable(writer, row.Etag);
                    WriteNullable(writer, row.Resource);
                    writer.Write(row.LastUsed);
                }
            }
            // The overwrite flag lets the finished temp file replace the previous cache file in
            // one move.
            File.Move(temp, _file, true);
        }

        private static string ReadNullable(BinaryReader reader)
        {
            return reader.ReadBoolean() ? reader.ReadString() : null;
        }

        private static void WriteNullable(BinaryWriter writer, string value)
        {
            // A flag byte comes before each string because BinaryWriter.Write(string) rejects
            // null. Paths are written without a flag because dictionary keys cannot be null.
            writer.Write(value != null);
            if (value != null)
            {
                writer.Write(value);
            }
        }
    }
}
