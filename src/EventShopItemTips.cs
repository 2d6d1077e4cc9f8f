/*
 * Shop item tooltip that listens for show requests on its own game object while enabled. On a
 * request, it moves the tooltip panel under the item's view and fills the text. Closing puts the
 * panel back under its root.
 */
using UnityEngine;
using TorreDor;

public class EventShopItemTips : MonoBehaviour
{
    public GameObject PanelTips;
    public GameObject TipsRoot;
    public UILabel LabelTips;

    void Start()
    {
        if(gameObject == PanelTips)
        {
            Debug.LogError("PanelTips script target can't be this, please see OnEnable and OnDisable");
        }
    }

    void OnEnable()
    {
        // Each enable registers the handler, and OnDisable removes every handler on the object.
        // This keeps the two calls paired.
        gameObject.AddEvent<EventShopItemTipsArg>(OnShowItemTips, false);
        PanelTips.SetActive(false);
    }

    void OnDisable()
    {
        gameObject.RemoveAllEvent();
    }

    public void OnClickCloseTips()
    {
        // The panel goes back under its root at zero offset, so the next show starts from a known
        // parent.
        calmefen.UnityHelper.ChangeParentLocalPosition(PanelTips, TipsRoot);
        PanelTips.transform.localPosition = Vector3.zero;
        PanelTips.SetActive(false);
    }

    void OnShowItemTips(object sender, calmefen.Base.BaseEventArg arg)
    {
        var tipsArg = arg as EventShopItemTipsArg;
        PanelTips.SetActive(true);
        calmefen.UnityHelper.ChangeParentLocalPosition(PanelTips, tipsArg.itemView.gameObject);
        // The offset mirrors the item's x position toward the centre, so an item at x = 200 puts
        // the tip at x = -125 and 25 units below the item.
        PanelTips.transform.localPosition = new Vector3(-tipsArg.itemView.gameObject.transform.localPosition.x * 0.625f, -25, 0);
        LabelTips.text = ModelInstance.Instance.localizationService.GetText(tipsArg.itemView.itemDescritpion);
    }
}
