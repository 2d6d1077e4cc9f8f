/*
 * Path helpers for resource paths and URLs, which always use '/' as separator.
 */
using System;
using System.Collections.Generic;

namespace calmefen
{
    public static class FileHelper
    {
        /// <summary>
        /// Joins two parts with exactly one '/' between them: ("http://host/", "/HotUpdate/1_2_3")
        /// gives "http://host/HotUpdate/1_2_3". An empty part gives the other one.
        /// </summary>
        public static string ContactPath(string first, string second)
        {
            if (string.IsNullOrEmpty(first))
            {
                return second ?? string.Empty;
            }
            if (string.IsNullOrEmpty(second))
            {
                return first;
            }
            return first.TrimEnd('/', '\\') + FileDefine.PATH_FLAG_SPLIT + second.TrimStart('/', '\\');
        }

        /// <summary>
        /// The last `level` parts of a path, joined by `split`. Example: ("Audio/bgm/main.mp3", "/",
        /// false, 2) gives "bgm/main"; with isContainExtension true it gives "bgm/main.mp3". A path
        /// with fewer parts is returned whole.
        /// </summary>
        public static string GetLastFileNameLevel(string path, string split, bool isContainExtension, int level)
        {
            if (string.IsNullOrEmpty(path))
            {
                return string.Empty;
            }
            string[] parts = path.Split(new string[] { split }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                return string.Empty;
            }
            if (!isContainExtension)
            {
                string last = parts[parts.Length - 1];
                int dot = last.LastIndexOf('.');
                if (dot > 0)
                {
                    parts[parts.Length - 1] = last.Substring(0, dot);
                }
            }
            int count = Math.Max(1, Math.Min(level, parts.Length));
            var kept = new List<string>();
            for (int i = parts.Length - count; i < parts.Length; i++)
            {
                kept.Add(parts[i]);
            }
            return string.Join(split, kept);
        }
    }
}
