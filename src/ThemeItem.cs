/*
 * Displays one theme entry with its star counts, cover texture and start level. SetState switches
 * between the selected and unselected backgrounds and remembers the state for GetState.
 */
using UnityEngine;
using Object = UnityEngine.Object;

public class ThemeItem : MonoBehaviour
{
    public UILabel currentStarLabel;
    public UILabel totalStarLabel;
    public UITexture texture;
    public UILabel themeNameLabel;
    public GameObject selectBg;
    public GameObject unSelectBg;
    [HideInInspector]
    public int startLevel;
    bool _selected;

    public void SetData(string themeName, string textureName, int currentStar, int totalStar, int level)
    {
        currentStarLabel.text = currentStar.ToString();
        totalStarLabel.text = totalStar.ToString();
        themeNameLabel.text = themeName;
        // The cover path is built from the cover_ prefix plus textureName. Clear unloads this same
        // texture, so call it only when the item no longer shows it.
        texture.mainTexture = calmefen.ResourcesEx.LoadResourcesOrLocal<Texture>("Materials/theme/cover_" + textureName);
        startLevel = level;
    }

    public void SetState(bool value)
    {
        if (value)
        {
            selectBg.SetActive(true);
            unSelectBg.SetActive(false);
        }
        else
        {
            selectBg.SetActive(false);
            unSelectBg.SetActive(true);
        }

        _selected = value;
    }

    public bool GetState()
    {
        return _selected;
    }

    public void Clear()
    {
        Resources.UnloadAsset(texture.mainTexture);
    }
}
