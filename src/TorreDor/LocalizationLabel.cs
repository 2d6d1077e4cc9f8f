/*
 * Sets the UILabel text to the localized string for label_key each time the object is enabled.
 * RefreshLabel repeats this on demand.
 */
using UnityEngine;
using strange.extensions.mediation.impl;
using strange.extensions.mediation.api;

namespace TorreDor
{
    public class LocalizationLabel : MonoBehaviour
    {
        UILabel label;
        public string label_key;

        void OnEnable()
        {
            ILocalizationService localizationService = ModelInstance.Instance.localizationService;
            // The label is looked up here. RefreshLabel does nothing until OnEnable has run at
            // least once.
            label = gameObject.GetComponent<UILabel>();
            if (localizationService != null && label != null)
            {
                string text = localizationService.GetText(label_key);
                label.text = text;
            }
        }
        /// <summary>
        /// 刷新Label文本
        /// </summary>
        public void RefreshLabel()
        {
            ILocalizationService localizationService = ModelInstance.Instance.localizationService;
            if (localizationService != null && label != null)
            {
                string text = localizationService.GetText(label_key);
                label.text = text;
            }
        }
    }
}
