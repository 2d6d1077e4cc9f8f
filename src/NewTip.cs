/*
 * Shows a marker that starts hidden in Awake and hides again on every press event, down or up.
 */
using UnityEngine;

public class NewTip : MonoBehaviour
{
    public GameObject newTip;

    public void SetState(bool visible)
    {
        newTip.SetActive(visible);
    }

    void Awake()
    {
        newTip.SetActive(false);
    }

    void OnPress(bool isDown)
    {
        SetState(false);
    }
}
