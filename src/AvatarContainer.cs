/*
 * Avatar picker tile: loads the avatar image and its theme background, and shows a selection mark
 * that follows the tile's state. Callers drive the mark through SetState.
 */
using UnityEngine;

/// <summary>
// Avatar单体容器
/// </summary>

public class AvatarContainer : MonoBehaviour
{
    /// <summary>
    /// None is the starting value, so the first SetState call with any other state always applies.
    /// </summary>
    public enum AvatarState
    {
        None = 0,
        Selected = 1,
        Normal = 2,
        Disabled = 3,
    }

    private AvatarState _state = AvatarState.None;

    public UITexture avatarTexture = null;

    public GameObject selectedObj = null;

	public UISprite avatarThemeBg = null;

    public GameObject fullSetFlagNew = null;

    private bool _enable = true;
    /// <summary>
    /// Changes apply only when the value actually flips; turning the tile back on applies Normal
    /// and hides the selection mark.
    /// </summary>
    public bool enable
    {
        get { return _enable; }
        set
        {
            if (_enable != value)
            {
                if (!value)
                {
                    SetState(AvatarState.Disabled);
                    _enable = value;
                }
                else
                {
                    _enable = value;
                    SetState(AvatarState.Normal);
                }
            }
        }
    }

    public AvatarState GetState()
    {
        return _state;
    }

    void OnDisable()
    {

    }

    public void SetAvatar(string avatarNameStr, string textrueStr, string goodatIcon, int themeID)
    {
        NGUITools.LoadNGUITexture("AvatarShadow/" + textrueStr, avatarTexture);

		// The theme background is picked by a numbered sprite name, so themeID 3 selects
		// "avatar_theme_3".
		avatarThemeBg.spriteName = "avatar_theme_" + themeID;
    }

    public void SetItemNum(int num)
    {
        // Four or more items show the full-set mark; this method only ever turns it on, never off.
        if (num >= 4)
        {
            fullSetFlagNew.SetActive(true);
        }
    }

    public void SetState(AvatarState state)
    {
        if (!enable) return;
        // Repeating the current state does nothing, so the selection mark is not toggled again.
        if (_state == state) return;
        {
            _state = state;
            switch (state)
            {
                case AvatarState.Selected:
                    {
                        selectedObj.gameObject.SetActive(true);
                    }
                    break;
                case AvatarState.Normal:
                    {
                        selectedObj.gameObject.SetActive(false);
                    }
                    break;
                case AvatarState.Disabled:
                    {
                        selectedObj.gameObject.SetActive(false);
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
