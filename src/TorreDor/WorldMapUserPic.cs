/*
 * Shows a user picture on the world map as a frame, a toggleable arrow and an image fitted inside
 * the frame, with SetDepth stacking the three renderers.
 */
using UnityEngine;

namespace TorreDor
{
    public class WorldMapUserPic : MonoBehaviour
    {
        public GameObject arrow;
        public GameObject frame;
        public SpriteRenderer userImage;

        public static readonly Vector3 FRIEND_PICTURE_OFFSET = new Vector3(0.1f, -0.1f);
        private static readonly float FRIEND_PICTURE_FRAME_RELATION = 0.85f;

        public void SetArrow(bool active)
        {
            arrow.SetActive(active);
        }

        public void SetDepth(int depth)
        {
            // Each depth step lowers the order by 10, leaving room for the image just below and
            // the arrow just above; depth 2 gives frame 80, arrow 81, image 79.
            int sortingOrder = 100 - (10 * depth);

            frame.GetComponent<Renderer>().sortingOrder = sortingOrder;
            arrow.GetComponent<Renderer>().sortingOrder = sortingOrder + 1;
            userImage.sortingOrder = sortingOrder - 1;
        }

        public void SetSprite(Sprite sprite)
        {
            // Resetting to unit scale first means userImage.bounds reflects the sprite itself, not
            // the previous fit.
            userImage.transform.localScale = Vector3.one;

            if (userImage.sprite != sprite)
                userImage.sprite = sprite;

            Bounds frameBounds = frame.GetComponent<SpriteRenderer>().bounds;

            // The image is scaled so its width becomes 85% of the frame's; a frame 2 wide and an
            // image 1 wide give 1.7.
            float scaleFactor = (frameBounds.size.x * FRIEND_PICTURE_FRAME_RELATION) / userImage.bounds.size.x;
            userImage.transform.localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);
            userImage.transform.localPosition = frame.transform.localPosition;
        }
    }
}
