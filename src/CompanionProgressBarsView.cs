/*
 * Draws companion progress as a radial fill and turns the smile marker to match.
 */
using UnityEngine;

public class CompanionProgressBarsView : MonoBehaviour
{
    public UISprite progessSprite;

    public Transform smile;

    public Transform smile_sprite;

    public void SetProgress(float p)
    {
        // Input 0 gives 0.08 and input 1 gives 0.08 + 0.87 × 0.95 = 0.9065, an angle of about 163
        // degrees. The sprite gets the equal and opposite turn.
        p *= 0.95f;
        p = Mathf.Lerp(0.08f, 0.95f, p);

        progessSprite.fillAmount = p;
        var angle = p * 180;
        var rotation = Quaternion.AngleAxis(angle, Vector3.back);
        smile.localRotation = rotation;
        rotation = Quaternion.AngleAxis(angle, Vector3.forward);
        smile_sprite.localRotation = rotation;
    }
}
