/*
 * A level node on a long challenge map. SetProgressEnable shows the node as cleared (its progress
 * mark on) or not yet cleared.
 */
using UnityEngine;

public class LongChallengeLevelNode : MonoBehaviour
{
    public GameObject progressOn;
    public GameObject progressOff;

    public void SetProgressEnable(bool enable)
    {
        if (progressOn != null)
        {
            progressOn.SetActive(enable);
        }
        if (progressOff != null)
        {
            progressOff.SetActive(!enable);
        }
    }
}
