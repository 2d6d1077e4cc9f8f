/*
 * One button in the event map chooser: UpdateView builds the title key, date key and icon path by
 * appending the event id, and a click reports the eventType set in the inspector, not that id.
 */
using System;
using UnityEngine;

namespace TorreDor
{
    public class EventMapSelectItemView : MonoBehaviour
    {
        public UITexture icon;
        public UILabel mLabel_Title;
        public UILabel mLabel_Date;
        public ActivityType eventType;
        public event Action<ActivityType> onClick;
        
        public void UpdateView(int id)
        {
            mLabel_Title.text    = ModelInstance.Instance.localizationService.GetText("EventSelect_EventTitle_" + id);
            mLabel_Date.text     = ModelInstance.Instance.localizationService.GetText("EventSelect_EventDate_" + id);
            icon.mainTexture     = calmefen.ResourcesEx.LoadResourcesOrLocal<Texture>("Materials/ActivityIcon/hud_button_event" + id);
        }

        public void OnClick()
        {
            onClick?.Invoke(eventType);
        }
    }
}
