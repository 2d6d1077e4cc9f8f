// Stands in for Unity's engine enums (UnityEngine.KeyCode, WrapMode, PlayMode, ScreenOrientation, ...):
// only the members the game names.
namespace UnityEngine
{
    // Values follow the ASCII codes of the keys where there is one.
    public enum KeyCode
    {
        None = 0,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        Alpha7 = 55,
        Alpha8 = 56,
        Alpha9 = 57,
        A = 97,
        B = 98,
        C = 99,
        D = 100,
        E = 101,
        F = 102,
        H = 104,
        I = 105,
        K = 107,
        M = 109,
        N = 110,
        O = 111,
        P = 112,
        Q = 113,
        R = 114,
        S = 115,
        T = 116,
        U = 117,
        V = 118,
        W = 119,
        X = 120,
        KeypadEnter = 271,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        PageUp = 280,
        PageDown = 281
    }

    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Loop = 2
    }

    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
        Landscape = 3,
        LandscapeRight = 4
    }

    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11
    }

    public enum SystemLanguage
    {
        English = 10,
        Japanese = 22
    }

    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1
    }

    public enum TextureFormat
    {
        RGB24 = 3
    }

    public enum DeviceType
    {
        Desktop = 3
    }
}
