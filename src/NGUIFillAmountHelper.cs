/*
 * Copies fillAmount, which the Inspector keeps between 0 and 1, onto the attached UI2DSprite every
 * frame, in edit mode too.
 */
using UnityEngine;




[ExecuteInEditMode]
[RequireComponent(typeof(UI2DSprite))]
public class NGUIFillAmountHelper : MonoBehaviour
{
    [Range(0,1)]
    public float fillAmount = 1.0f;
    UI2DSprite sprite;
	
    void Awake()
    {
        sprite = GetComponent<UI2DSprite>();
    }
	
    // Update is called once per frame
    void Update()
    {
        sprite.fillAmount = fillAmount;
    }
}
