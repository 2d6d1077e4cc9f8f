/*
 * Plays a short flower effect on the avatar. Play loads and instantiates the prefab as a child,
 * starts its Animation if it has one, and schedules StopPlay one second later; StopPlay destroys
 * every child of this transform and reopens input.
 */
using UnityEngine;

public class MypageAvatarEffect : MonoBehaviour
{
    string FLOWER = "Prefabs/MyPage/Animation/Flowers";
    float scale = 1f;

    bool acceptInput = true;

    public void Play()
    {
        // Presses during that second are ignored, so effects never stack.
        if (!acceptInput)
        {
            return;
        }
        acceptInput = false;

        var effect = Instantiate(calmefen.ResourcesEx.LoadResourcesOrLocal(FLOWER) as GameObject);
        effect.transform.SetParent(this.transform);
        effect.SetActive(true);
        effect.transform.localScale = new Vector3(scale, scale, 1);
        effect.transform.localPosition = Vector3.zero;

        var animation = effect.GetComponent<Animation>();
        if (animation != null)
        {
            animation.Play();
        }
        Invoke("StopPlay", 1f);
    }

    void StopPlay()
    {
        NGUITools.DestroyChildren(this.transform);
        acceptInput = true;
    }
}
