/*
 * Controls the companion activate button: it toggles whether the button can be pressed and shows
 * or hides the whole object through NGUI.
 */
using UnityEngine;

public class CompanionButtonView : MonoBehaviour
{
    private const float MAX_BLINK_SPEED = 3;
    private const float MAX_BLINK_SECONDS = 10;
    public UIButton activateButton;
    private float activeTime;

    private void OnDisable()
    {
        activeTime = 0;
    }

    private void OnEnable()
    {
        activeTime = 0;
    }

    public void ShowButton(bool vis)
    {
        activateButton.isEnabled = vis;
    }


    private void FixedUpdate()
    {
        // Counts the time the button has been pressable, reset whenever the object is enabled or
        // disabled. Inside FixedUpdate, Time.deltaTime returns the fixed step.
        if (activateButton.isEnabled)
            activeTime += Time.deltaTime;
    }

    public void Hide()
    {
        NGUITools.SetActive(gameObject, false);
    }

    public void Show()
    {
        NGUITools.SetActive(gameObject, true);
    }
}
