/*
 * Writes a file so that a crash never leaves it half written: the text goes to "<path>.tmp", which is
 * renamed to "<path>.new" once complete and then moved over the file. A reader first finishes a move that
 * a crash interrupted.
 */
using System.IO;
using System.Text;

namespace Alsanor.Foundation.IO
{
    public static class AtomicFile
    {
        private const string TempSuffix = ".tmp";
        private const string CompleteSuffix = ".new";

        public static void WriteAllTextAtomic(string path, string contents)
        {
            string directory = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(directory);

            string temp = path + TempSuffix;
            string complete = path + CompleteSuffix;
            using (FileStream stream = new FileStream(temp, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                byte[] bytes = new UTF8Encoding(false).GetBytes(contents);
                stream.Write(bytes, 0, bytes.Length);
                stream.Flush(true);
            }
            File.Move(temp, complete, true);
            File.Move(complete, path, true);
        }

        /// <summary>
        /// Completes a write that was cut off after the new text was fully on disk, drops a partly written
        /// temp file, and tells whether the file exists.
        /// </summary>
        public static bool ExistsAndRecoverFromAtomicWrite(string path)
        {
            string temp = path + TempSuffix;
            string complete = path + CompleteSuffix;
            if (File.Exists(complete))
            {
                File.Move(complete, path, true);
            }
            if (File.Exists(temp))
            {
                File.Delete(temp);
            }
            return File.Exists(path);
        }
    }
}
