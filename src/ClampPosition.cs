/*
 * Places the plunger clamp and plays its animation, reactivating the object first so a hidden
 * clamp can animate.
 */
using UnityEngine;

public class ClampPosition : MonoBehaviour
{
    //Clamp that clamps the top of hte plunger if armed or not
    public GameObject clamp;

    public void SetPosition(Vector3 pos)
    {
        transform.localPosition = pos;
    }

    public void Play()
    {
        gameObject.SetActive(true);
        clamp.GetComponent<Animation>().Play();
    }
}
