/*
 * Collectible item tile that draws an item as owned or not owned and can show a "new" mark. It
 * also holds the item's details for a tooltip.
 */
using UnityEngine;


public class AvatarItemUnit : MonoBehaviour
{
    public const int TYPE_ITEM = 0;
    public const int TYPE_MINI = 1;

    public GameObject newSprite = null;
    public GameObject got_bg = null;
    public GameObject not_got_bg = null;
    public UITexture itemTexture = null;
    public UITexture itemTextureShadow = null;
    public int id { get; set; }
    public string itemDetail { get; set; }
    public string itemName { get; set; }
    public string itemStory { get; set; }
    public string itemIcon { get; set; }
    public bool isGotItem { get; set; }
    public int index = 0;
    public int tpye { get; set; }

    /// <summary>
    /// 显示tip的时候，传入的道具信息
    /// </summary>
    public void SetTipInfo(int id, string name, string desc, string story, string icon, bool isGot, int type)
    {
        this.id = id;
        this.itemName = name;
        this.itemDetail = desc;
        this.itemStory = story;
        this.itemIcon = icon;
        this.isGotItem = isGot;
        this.tpye = type;
    }

    /// <summary>
    /// 设置当前更换头像界面的每个头像的状态
    /// </summary>
    public const int STATE_NO = 0;
    public const int STATE_GOT = 2;
    private int state = STATE_NO;
    /// <summary>
    /// Both branches load the same image path: an owned item goes into the normal texture, an
    /// unowned one into the shadow texture. Only one texture and one matching background are left
    /// visible.
    /// </summary>
    public void Set(string spriteName, bool isGot, bool isNew)
    {
        if (isGot)
        {
            NGUITools.LoadNGUITexture("AvatarScreenItems/" + spriteName, itemTexture);
            itemTexture.gameObject.SetActive(true);
            itemTextureShadow.gameObject.SetActive(false);
            got_bg.SetActive(true);
            not_got_bg.SetActive(false);
        }
        else
        {
            NGUITools.LoadNGUITexture("AvatarScreenItems/" + spriteName, itemTextureShadow);
            itemTexture.gameObject.SetActive(false);
            itemTextureShadow.gameObject.SetActive(true);
            got_bg.SetActive(false);
            not_got_bg.SetActive(true);
        }

        if (isNew)
        {
            // The new mark is optional on a tile, so it is only toggled when it is assigned.
            if (newSprite != null)
                newSprite.SetActive(true);
        }
        else
        {
            if (newSprite != null)
                newSprite.SetActive(false);
        }
    }
}
