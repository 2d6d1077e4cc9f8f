// Stands in for Unity's immediate-mode GUI (UnityEngine.GUILayout), SystemInfo, the Android Java bridge
// (AndroidJavaClass/AndroidJavaObject) and the old WWW download class, for a desktop run with no network.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public sealed class GUILayoutOption
    {
        internal readonly float value;

        internal GUILayoutOption(float value)
        {
            this.value = value;
        }
    }

    // Nothing is drawn. A label put in `pressed` is reported as clicked by the next Button call with that label.
    public static class GUILayout
    {
        public static readonly HashSet<string> pressed = new HashSet<string>();

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            return pressed.Remove(text);
        }

        public static GUILayoutOption Width(float width) { return new GUILayoutOption(width); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(height); }
    }

    // Values of the machine the game runs on. deviceUniqueIdentifier comes from TORREDOR_DEVICE_ID when set,
    // else from a hash of the machine and user names (stable between runs).
    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                string id = Environment.GetEnvironmentVariable("TORREDOR_DEVICE_ID");
                if (!string.IsNullOrEmpty(id))
                {
                    return id;
                }
                byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                return Convert.ToHexString(hash).ToLowerInvariant();
            }
        }

        public static string deviceModel { get { return "Desktop"; } }
        public static DeviceType deviceType { get { return DeviceType.Desktop; } }
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
        public static string processorType { get { return RuntimeInformation.ProcessArchitecture.ToString(); } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static int processorFrequency { get { return 0; } }
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
        public static int graphicsMemorySize { get { return 0; } }

        // No battery: Unity reports -1 then.
        public static float batteryLevel { get { return -1f; } }
    }

    // There is no Java side: calls do nothing and return the default value.
    public class AndroidJavaObject : System.IDisposable
    {
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public readonly string className;

        public AndroidJavaClass(string className)
        {
            this.className = className;
        }

        public void CallStatic(string methodName, params object[] args) { }
        public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
        public T GetStatic<T>(string fieldName) { return default(T); }
        public void SetStatic<T>(string fieldName, T value) { }
    }

    // There is no network: a download ends at once with no data.
    public class WWW : System.IDisposable
    {
        public readonly string url;

        public WWW(string url)
        {
            this.url = url;
        }

        public bool isDone { get { return true; } }
        public byte[] bytes { get { return new byte[0]; } }
        public void Dispose() { }
    }

    // Layers by name: the engine's built-in layers (this game defines no others).
    public struct LayerMask
    {
        public static int NameToLayer(string layerName)
        {
            switch (layerName)
            {
                case "Default": return 0;
                case "TransparentFX": return 1;
                case "Ignore Raycast": return 2;
                case "Water": return 4;
                case "UI": return 5;
                default: return -1;
            }
        }
    }
}
