/*
 * Shows the localized text for label_key on a CurveLabel, using the LocalizationService found on
 * the GameObject tagged "Services".
 */
using UnityEngine;

namespace TorreDor
{
    public class LocalizationCurveLabel : MonoBehaviour
    {
        [HideInInspector]
        private ILocalizationService localizationService;                                                        //多语言的model

        CurveLabel label;

        public string label_key;
        bool shouldRefresh = false;

        void Awake()
        {
            GameObject services = GameObject.FindGameObjectWithTag("Services");
            //查找语言Model
            if (services != null)
            {
                // If no object has the tag, the service stays null and the label is never filled.
                this.localizationService = services.GetComponent<LocalizationService>();
            }

            this.label = gameObject.GetComponent<CurveLabel>();
        }

        void OnEnable()
        {
            // The refresh is deferred to Update, so it happens once per enable rather than
            // immediately.
            shouldRefresh = true;
        }

        void Update()
        {
            if (shouldRefresh)
            {
                if (localizationService != null && label != null)
                {
                    // Cleared only after a successful lookup, so while the service or the label is
                    // missing the check repeats every frame.
                    shouldRefresh = false;
                    string text = localizationService.GetText(label_key);
                    label.SetText(text);
                }
            }
        }
    }
}
