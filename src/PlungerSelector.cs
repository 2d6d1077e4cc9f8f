/*
 * Selects a plunger arrow by hiding all the other arrows.
 */
using UnityEngine;

public class PlungerSelector : MonoBehaviour
{
    //Arrow and target beam being shown depending on plunger type selected
    public GameObject[] arrows;

    public void SetArrow(int index)
    {
        // The index wraps, so with 3 arrows index 4 picks arrow 1, while the raw 4 becomes its
        // sorting order.
        int newIndex = index % arrows.Length;
        for (int n = 0; n < arrows.Length; n++)
        {
            arrows[n].SetActive(n == newIndex);
        }
        arrows[newIndex].GetComponent<SpriteRenderer>().sortingOrder = index;
    }
}
