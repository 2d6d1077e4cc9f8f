/*
 * Holds the interface language, whose fonts and texts the labels take. language is the saved
 * language code ("jp", "en", "zh_hant", ...) under the "language" preference, or, before one is
 * saved, the device language. Setting it saves it at once. Instance is the container of the scene,
 * or a blank one made on first use that lives across scenes.
 */
using UnityEngine;

public class LocalFontContainer : MonoBehaviour
{
    private const string LANGUAGE_KEY = "language";

    private static LocalFontContainer _instance;

    public static LocalFontContainer Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<LocalFontContainer>();
            }
            if (_instance == null)
            {
                var go = new GameObject("LocalFontContainer");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<LocalFontContainer>();
            }
            return _instance;
        }
    }

    public string language
    {
        get
        {
            return PlayerPrefs.GetString(LANGUAGE_KEY, Alsanor.Utils.Language.SystemLanguageISOCode(Application.systemLanguage));
        }
        set
        {
            PlayerPrefs.SetString(LANGUAGE_KEY, value);
            PlayerPrefs.Save();
        }
    }

    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
    }

    void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }
}
