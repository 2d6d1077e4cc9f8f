/*
 * The loading screen. IsCheckUpdateLocalSuccess says whether an earlier hot update left its data on
 * the device (the update's file list is in the cache folder), so the game may start with that data
 * when the update check fails.
 */
using System.IO;
using UnityEngine;

namespace TorreDor
{
    public class LoadingView : MonoBehaviour
    {
        public static bool IsCheckUpdateLocalSuccess
        {
            get { return File.Exists(Path.Combine(calmefen.HotUpdateDataCache.root, calmefen.FileDefine.HOT_UPDATE_FILE_LIST)); }
        }
    }
}
