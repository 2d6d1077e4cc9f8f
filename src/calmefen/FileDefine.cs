/*
 * Path and hot-update constants shared by the calmefen helpers.
 */
namespace calmefen
{
    public static class FileDefine
    {
        /// <summary>
        /// Separator of resource paths ("Prefabs/Avatar/3001") and of URLs.
        /// </summary>
        public const string PATH_FLAG_SPLIT = "/";

        /// <summary>
        /// Folder under Application.persistentDataPath that holds the downloaded hot-update files,
        /// laid out like the Resources folder ("HotUpdate/Configuration/worlds.json").
        /// </summary>
        public const string HOT_UPDATE_FOLDER = "HotUpdate";

        /// <summary>
        /// The file list at the root of a hot-update URL and of the cache folder. One file a line:
        /// "relative/path.ext|size in bytes|md5 in hex"; size and md5 may be left empty.
        /// </summary>
        public const string HOT_UPDATE_FILE_LIST = "files.txt";

        /// <summary>
        /// Seconds one hot-update request may take before it counts as failed.
        /// </summary>
        public const int DOWNLOAD_TIMEOUT = 30;
    }
}
