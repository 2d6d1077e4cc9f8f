/*
 * The star tip over a map's mini level: the stars collected (current), a second line (the total,
 * or a text such as how many stars are still missing), and a bar filled to the share of stars
 * collected. totalStars is the number of stars the bar stands for.
 */
using UnityEngine;

public class MiniStarTip : MonoBehaviour
{
    public UILabel currentLabel;
    public UILabel totalLabel;
    public UISprite progressBar;

    public void SetStarProgress(string current, string total, int totalStars, float progress)
    {
        if (currentLabel != null)
        {
            currentLabel.text = current;
        }
        if (totalLabel != null)
        {
            totalLabel.text = total;
        }
        if (progressBar != null)
        {
            progressBar.fillAmount = totalStars > 0 ? Mathf.Clamp01(progress) : 0f;
        }
    }
}
