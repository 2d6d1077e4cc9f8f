/*
 * Drives one selectable slot on a page. Awake hides both spot markers and the item sprite.
 * SetState then shows exactly one marker to match the selection, and SetItem switches between the
 * item view and the gacha view depending on whether a sprite name is given.
 */
using UnityEngine;
using UnityEngine.UI;

public class MyPage_UI_Item : MonoBehaviour
{

    public GameObject spot_on;
    public GameObject spot_off;

    public UISprite itemSprite;
    public enum SelectState
    {
        Select,
        Unselect
    }
    [HideInInspector]
    public SelectState currentState;

    [HideInInspector]
    public int itemID;

    public GameObject gachaObj;

    public GameObject itemObj;
    
    // Use this for initialization
    void Awake()
    {
        // All three start hidden, so no marker shows until SetState is first called and no sprite
        // shows until SetItem receives a name.
        spot_on.gameObject.SetActive(false);
        spot_off.gameObject.SetActive(false);
        itemSprite.gameObject.SetActive(false);
    }

    public void SetState(SelectState state)
    {
        currentState = state;
        if (state == SelectState.Select)
        {
            spot_on.gameObject.SetActive(true);
            spot_off.gameObject.SetActive(false);
        }
        else
        {
            spot_on.gameObject.SetActive(false);
            spot_off.gameObject.SetActive(true);
        }
    }

    public void SetItem(string itemName)
    {
        // A null or empty name shows the gacha object instead of the item object; itemSprite is
        // not touched here, so its active state and name stay as they were.
        if (string.IsNullOrEmpty(itemName))
        {
            if (itemObj != null)
            {
                itemObj.gameObject.SetActive(false);
            }

            if (gachaObj != null)
            {
                gachaObj.gameObject.SetActive(true);
            }
        }
        else
        {
            if (itemObj != null)
            {
                itemObj.gameObject.SetActive(true);
            }

            if (gachaObj != null)
            {
                gachaObj.gameObject.SetActive(false);
            }
            // The sprite has to be switched on here because Awake hid it.
            itemSprite.gameObject.SetActive(true);
            itemSprite.spriteName = itemName;
        }       
    }
}
