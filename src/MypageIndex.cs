/*
 * Shows exactly one of the index_on and index_off objects, chosen by the flag.
 */
using UnityEngine;

public class MypageIndex : MonoBehaviour
{
    public GameObject index_off;
    public GameObject index_on;

    public void SetIndexState(bool value)
    {
        if (value)
        {
            index_on.SetActive(true);
            index_off.SetActive(false);
        }
        else
        {
            index_on.SetActive(false);
            index_off.SetActive(true);
        }
    }
}
