/*
 * Shows normalNode when the level reaches (bookIndex - 1) * 60, e.g. 120 for book 3, and emptyNode
 * otherwise.
 */
using UnityEngine;

public class PuzzlePage : MonoBehaviour
{
    public GameObject normalNode;
    public GameObject emptyNode;
    public int bookIndex;

    public void SetCurrLevel(int currLevel)
    {
        if (currLevel >= (bookIndex - 1) * 60)
        {
            normalNode.SetActive(true);
            emptyNode.SetActive(false);
        }
        else
        {
            normalNode.SetActive(false);
            emptyNode.SetActive(true);
        }
    }
}
