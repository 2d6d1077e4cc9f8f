/*
 * Copies color onto the attached UIWidget every frame, overwriting any tint set elsewhere.
 */
using UnityEngine;


[RequireComponent(typeof(UIWidget))]
public class NGUIColorHelper : MonoBehaviour
{
    public Color color = Color.white;

    UIWidget mWidget;

    void Awake()
    {
        mWidget = GetComponent<UIWidget>();
    }

    void Update()
    {
        mWidget.color = color;
    }
}
