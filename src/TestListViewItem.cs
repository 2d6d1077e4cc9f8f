/*
 * Unity component holding a single public integer, num.
 */
using UnityEngine;

public class TestListViewItem : MonoBehaviour
{
    public int num;
}
