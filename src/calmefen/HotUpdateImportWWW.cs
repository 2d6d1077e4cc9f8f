/*
 * The hot-update download client. CheckUpdate(url) fetches the file list at url (see
 * FileDefine.HOT_UPDATE_FILE_LIST), compares it with the list saved in the cache folder, deletes
 * cached files the server no longer lists, downloads each new or changed file (checking its size
 * and md5 when the list gives them) and saves the list again after every file, so an interrupted
 * update resumes where it stopped. Requests run through UnityWebRequest on a GameEntry coroutine;
 * progress, speed and the outcome are polled by the callers. When the check ends, successfully,
 * with an error, or at once through SkipUpdate, an InitialSyncDataArg event is sent, which the
 * start-up command waits for.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using calmefen.Base;

namespace calmefen
{
    public class HotUpdateImportWWW
    {
        enum State
        {
            Idle,
            Running,
            Completed,
            Failed
        }

        class FileEntry
        {
            public string path;
            public long size;
            public string md5;
        }

        State _state = State.Idle;
        string _lastError = string.Empty;
        int _fileCount;
        int _fileDone;
        long _totalBytes;
        long _doneBytes;
        float _startTime;
        UnityWebRequest _current;

        /// <summary>
        /// Ignored while a check is still running.
        /// </summary>
        public void CheckUpdate(string url)
        {
            if (_state == State.Running)
            {
                return;
            }
            Reset();
            _state = State.Running;
            GameEntry.StartRoutine(Download(url));
        }

        /// <summary>
        /// Finishes without asking the server; the files already in the cache stay in use.
        /// </summary>
        public void SkipUpdate()
        {
            if (_state == State.Running)
            {
                return;
            }
            Reset();
            _state = State.Completed;
            Finish();
        }

        public bool IsCompleted()
        {
            return _state == State.Completed;
        }

        public bool isCompleted()
        {
            return IsCompleted();
        }

        public bool HasError()
        {
            return _state == State.Failed;
        }

        public bool hasError()
        {
            return HasError();
        }

        public string GetLastError()
        {
            return _lastError;
        }

        /// <summary>
        /// Share of files done, 0 to 1: with 4 files to fetch and 1 done, 0.25.
        /// </summary>
        public float getProgressImprecise()
        {
            if (_state == State.Completed)
            {
                return 1f;
            }
            return _fileCount > 0 ? (float)_fileDone / _fileCount : 0f;
        }

        /// <summary>
        /// Share of bytes done, 0 to 1, counting the file being fetched; falls back to the share of
        /// files when the list gives no sizes.
        /// </summary>
        public float getProgressPrecision()
        {
            if (_state == State.Completed)
            {
                return 1f;
            }
            if (_totalBytes <= 0)
            {
                return getProgressImprecise();
            }
            return Mathf.Clamp01((float)ReceivedBytes() / _totalBytes);
        }

        /// <summary>
        /// Average speed since the check started, e.g. "512.0KB/s" or "1.25MB/s".
        /// </summary>
        public string getDownloadSpeedFormatString()
        {
            float seconds = Time.realtimeSinceStartup - _startTime;
            double speed = seconds > 0f ? ReceivedBytes() / (double)seconds : 0;
            if (speed >= 1024 * 1024)
            {
                return (speed / (1024 * 1024)).ToString("0.00") + "MB/s";
            }
            if (speed >= 1024)
            {
                return (speed / 1024).ToString("0.0") + "KB/s";
            }
            return speed.ToString("0") + "B/s";
        }

        void Reset()
        {
            _lastError = string.Empty;
            _fileCount = 0;
            _fileDone = 0;
            _totalBytes = 0;
            _doneBytes = 0;
            _current = null;
            _startTime = Time.realtimeSinceStartup;
        }

        long ReceivedBytes()
        {
            UnityWebRequest current = _current;
            return _doneBytes + (current != null ? (long)current.downloadedBytes : 0);
        }

        IEnumerator Download(string url)
        {
            UnityWebRequest request = Request(FileHelper.ContactPath(url, FileDefine.HOT_UPDATE_FILE_LIST));
            yield return request.SendWebRequest();
            if (request.isNetworkError || request.isHttpError)
            {
                Fail("get file list failed: url=" + request.url + " error=" + request.error);
                yield break;
            }
            List<FileEntry> remote;
            try
            {
                remote = ParseList(request.downloadHandler.text);
            }
            catch (FormatException e)
            {
                Fail("bad file list: url=" + request.url + " " + e.Message);
                yield break;
            }

            string root = HotUpdateDataCache.root;
            string listPath = Path.Combine(root, FileDefine.HOT_UPDATE_FILE_LIST);
            var local = new Dictionary<string, FileEntry>();
            var pending = new List<FileEntry>();
            string problem = Compare(root, listPath, remote, local, pending);
            if (problem != null)
            {
                Fail("cache folder: " + problem);
                yield break;
            }
            _fileCount = pending.Count;
            foreach (FileEntry entry in pending)
            {
                _totalBytes += entry.size;
            }

            foreach (FileEntry entry in pending)
            {
                request = Request(FileHelper.ContactPath(url, entry.path));
                _current = request;
                yield return request.SendWebRequest();
                _current = null;
                if (request.isNetworkError || request.isHttpError)
                {
                    Fail("download failed: url=" + request.url + " error=" + request.error);
                    yield break;
                }
                byte[] data = request.downloadHandler.data;
                problem = Check(entry, data) ?? Store(root, listPath, entry, data, local);
                if (problem != null)
                {
                    Fail("download failed: url=" + request.url + " " + problem);
                    yield break;
                }
                _doneBytes += data.Length;
                _fileDone++;
            }

            problem = SaveList(listPath, remote);
            if (problem != null)
            {
                Fail("cache folder: " + problem);
                yield break;
            }
            HotUpdateDataCache.Refresh();
            _state = State.Completed;
            Finish();
        }

        /// <summary>
        /// Reads the saved list into `local`, deletes cached files the server no longer lists, and
        /// puts into `pending` every listed file that is new, changed or missing on disk. Returns
        /// null, or the error.
        /// </summary>
        static string Compare(string root, string listPath, List<FileEntry> remote, Dictionary<string, FileEntry> local, List<FileEntry> pending)
        {
            try
            {
                if (File.Exists(listPath))
                {
                    try
                    {
                        foreach (FileEntry entry in ParseList(File.ReadAllText(listPath)))
                        {
                            local[entry.path] = entry;
                        }
                    }
                    catch (FormatException)
                    {
                        local.Clear();
                    }
                }
                var wanted = new HashSet<string>();
                foreach (FileEntry entry in remote)
                {
                    wanted.Add(entry.path);
                    FileEntry known;
                    bool same = local.TryGetValue(entry.path, out known) && known.md5 == entry.md5 && known.size == entry.size;
                    if (!same || !File.Exists(Path.Combine(root, entry.path)))
                    {
                        pending.Add(entry);
                    }
                }
                foreach (string path in new List<string>(local.Keys))
                {
                    if (!wanted.Contains(path))
                    {
                        string file = Path.Combine(root, path);
                        if (File.Exists(file))
                        {
                            File.Delete(file);
                        }
                        local.Remove(path);
                    }
                }
                return SaveList(listPath, local.Values);
            }
            catch (IOException e)
            {
                return e.Message;
            }
            catch (UnauthorizedAccessException e)
            {
                return e.Message;
            }
        }

        /// <summary>
        /// Writes the file through a temporary name, so a half-written file is never taken for the
        /// real one, then records it in the saved list. Returns null, or the error.
        /// </summary>
        static string Store(string root, string listPath, FileEntry entry, byte[] data, Dictionary<string, FileEntry> local)
        {
            try
            {
                string target = Path.Combine(root, entry.path);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.WriteAllBytes(target + ".download", data);
                File.Move(target + ".download", target, true);
                local[entry.path] = entry;
                return SaveList(listPath, local.Values);
            }
            catch (IOException e)
            {
                return e.Message;
            }
            catch (UnauthorizedAccessException e)
            {
                return e.Message;
            }
        }

        static UnityWebRequest Request(string url)
        {
            UnityWebRequest request = UnityWebRequest.Get(url);
            request.timeout = FileDefine.DOWNLOAD_TIMEOUT;
            return request;
        }

        /// <summary>
        /// Null when the data matches the size and md5 the list gave, else what differs.
        /// </summary>
        static string Check(FileEntry entry, byte[] data)
        {
            if (entry.size > 0 && data.Length != entry.size)
            {
                return "size " + data.Length + " != " + entry.size;
            }
            if (!string.IsNullOrEmpty(entry.md5))
            {
                string md5 = Convert.ToHexString(MD5.HashData(data)).ToLowerInvariant();
                if (md5 != entry.md5)
                {
                    return "md5 " + md5 + " != " + entry.md5;
                }
            }
            return null;
        }

        /// <summary>
        /// Blank lines and lines starting with '#' are skipped. A path must stay inside the cache
        /// folder: a rooted path or one with a ".." part is rejected.
        /// </summary>
        static List<FileEntry> ParseList(string text)
        {
            var entries = new List<FileEntry>();
            foreach (string raw in (text ?? string.Empty).Split('\n'))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#", StringComparison.Ordinal))
                {
                    continue;
                }
                string[] parts = ExtensionString.Split(line, "|");
                string path = parts[0].Trim().Replace('\\', '/');
                if (path.Length == 0 || path.StartsWith("/", StringComparison.Ordinal) || Path.IsPathRooted(path) || Array.IndexOf(path.Split('/'), "..") >= 0)
                {
                    throw new FormatException("invalid path: " + line);
                }
                var entry = new FileEntry { path = path, md5 = parts.Length > 2 ? parts[2].Trim().ToLowerInvariant() : string.Empty };
                if (parts.Length > 1 && parts[1].Trim().Length > 0 && !long.TryParse(parts[1].Trim(), out entry.size))
                {
                    throw new FormatException("invalid size: " + line);
                }
                entries.Add(entry);
            }
            return entries;
        }

        /// <summary>
        /// Returns null, or the error.
        /// </summary>
        static string SaveList(string listPath, IEnumerable<FileEntry> entries)
        {
            var text = new StringBuilder();
            foreach (FileEntry entry in entries)
            {
                text.Append(entry.path).Append('|').Append(entry.size).Append('|').Append(entry.md5).Append('\n');
            }
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(listPath));
                File.WriteAllText(listPath, text.ToString());
                return null;
            }
            catch (IOException e)
            {
                return e.Message;
            }
            catch (UnauthorizedAccessException e)
            {
                return e.Message;
            }
        }

        void Fail(string message)
        {
            _current = null;
            _lastError = message;
            _state = State.Failed;
            Debug.LogError("HotUpdate: " + message);
            Finish();
        }

        void Finish()
        {
            this.InvokeEvent(new InitialSyncDataArg());
        }
    }
}
