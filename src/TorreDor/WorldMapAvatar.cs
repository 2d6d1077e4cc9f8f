/*
 * Places the player avatar marker on the world map and shows the player's picture. Moves to a
 * level node happen either at once or as a one-second tweened walk that ends with an unlock
 * effect. The picture is either a sprite scaled to the frame, a head texture, or an animated head
 * prefab. _touchMask is turned on for the walk and off when it ends, when a picture is set, and on
 * disable.
 */
using UnityEngine;
using System.Collections;
using calmefen;
using calmefen.Base;
using Alsanor.Utils;
namespace TorreDor
{
    public class WorldMapAvatar : MonoBehaviour
    {

        public System.Action animationFinished { get; set; }
        public Sprite _placeholderPrefab;
        public SpriteRenderer _userPicture;
        public UITexture _userHead;
        public GameObject _activeNodeHighlight;
        public GameObject _animateUnlockPrefab;
        public GameObject _touchMask;
        public Transform DynRoot;
        // 头像占满头像框的85%
        private static readonly float FRIEND_PICTURE_FRAME_RELATION = 0.85f;

        public void SetPosition(Vector3 lastPosition, Vector3 newPosition, bool animate)
        {
            _activeNodeHighlight.transform.localPosition = newPosition;
            if (animate)
            {
                gameObject.SetActive(true);
                _activeNodeHighlight.SetActive(false);
                StartCoroutine(AnimateLevelUnlock(1, lastPosition, newPosition, Equations.Linear));
            }
            else
            {
                transform.localPosition = newPosition;
                _activeNodeHighlight.SetActive(true);
                gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Disabling the object stops the walk coroutine before it can turn the mask off, so the
        /// mask is turned off here instead. Any exception from this is swallowed.
        /// </summary>
        private void OnDisable()
        {
            try
            {
                _touchMask.SetActive(false);
            }
            catch (System.Exception)
            {

            }
        }

        /// <summary>
        /// The equation's result is the Lerp fraction between the two nodes. Time advances by
        /// Time.deltaTime per fixed-update wait, and the exact end position is set after the loop
        /// because the last step can stop short of it. If start and end are equal,
        /// animationFinished is called at once and the mask is never turned on.
        /// </summary>
        private IEnumerator AnimateLevelUnlock(float duration, Vector3 startValue, Vector3 endValue, EquationDelegate equation)
        {
            if (Equals(startValue, endValue))
            {
                animationFinished();
            }
            else
            {
                _touchMask.SetActive(true);
                var t = 0f;
                while (t < duration)
                {
                    float value = equation(t, duration, 0, 1);
                    gameObject.transform.localPosition = Vector3.Lerp(startValue, endValue, value);
                    t += Time.deltaTime;
                    yield return new WaitForFixedUpdate();
                }
                transform.localPosition = endValue;
                // The unlock effect sits beside the avatar at the destination and is destroyed
                // after 1.3 seconds in total; only then does the highlight return and the caller
                // get notified.
                var unlock = Instantiate<GameObject>(_animateUnlockPrefab);
                unlock.transform.parent = transform.parent;
                unlock.transform.localPosition = endValue;
                yield return new WaitForSeconds(0.3f);
                yield return new WaitForSeconds(1);
                Destroy(unlock);
                _activeNodeHighlight.SetActive(true);
                animationFinished();
                _touchMask.SetActive(false);
            }
        }

        /// <summary>
        /// Scale is reset before measuring so that the factor comes from the sprite's unscaled
        /// bounds. For example, a 2-unit frame and a 1-unit sprite give a factor of 1.7, filling
        /// 85% of the frame width. This object's own renderer must be a SpriteRenderer.
        /// </summary>
        public void SetUserPicture(Sprite picture)
        {
            _userPicture.gameObject.SetActive(true);
            _userHead.gameObject.SetActive(false);
            NGUITools.DestroyChildren(DynRoot);
            _userPicture.transform.localScale = Vector3.one;
            _userPicture.sprite = picture;
            var bounds = ((SpriteRenderer)GetComponent<Renderer>()).bounds;
            var factor = (bounds.size.x * FRIEND_PICTURE_FRAME_RELATION) / _userPicture.bounds.size.x;
            _userPicture.transform.localScale = new Vector3(factor, factor, factor);
            _touchMask.SetActive(false);
        }

        /// <summary>
        /// Ids below 10000 load a static head texture. Larger ids clear the texture and load an
        /// animated prefab chosen by the id modulo 10000, so 10003 loads DHead_3. DynRoot is
        /// emptied in both cases so no earlier animated head remains.
        /// </summary>
        public void SetUserHead(int h_id)
        {
            _userPicture.gameObject.SetActive(false);
            _userHead.gameObject.SetActive(true);

            if (h_id < 10000)
            {
                NGUITools.DestroyChildren(DynRoot);
                _userHead.mainTexture = ResourcesEx.LoadResourcesOrLocal<Texture>("mail_texture/head_" + h_id);
            }
            else
            {
                _userHead.mainTexture = null;
                NGUITools.DestroyChildren(DynRoot);
                AddAvatarMaxTo((h_id % 10000), DynRoot);
            }
            _touchMask.SetActive(false);
        }


        /// <summary>
        /// The head is placed on the Default sorting layer at order 35 and starts the looping
        /// icon_animation. An exception in these steps is logged with the prefab path rather than
        /// thrown.
        /// </summary>
        private void AddAvatarMaxTo(int head_id, Transform parent)
        {
            string path = "Prefabs/DHead/DHead_" + head_id.ToString();

            var avatarHead = UnityEngine.Object.Instantiate(ResourcesEx.LoadResourcesOrLocal(path) as GameObject);
            avatarHead.transform.SetParent(parent);
            avatarHead.transform.localPosition = Vector3.zero;
            avatarHead.transform.localScale = Vector3.one;
            avatarHead.gameObject.SetActive(true);
            avatarHead.name = head_id.ToString();
            try
            {
                var ske = avatarHead.GetComponent<Spine.Unity.SkeletonAnimation>();
                var mesh = avatarHead.GetComponent<MeshRenderer>();
                mesh.sortingLayerName = "Default";
                mesh.sortingOrder = 35;
                ske.state.SetAnimation(0, "icon_animation", loop: true);
            }
            catch (System.Exception)
            {
                Log.Error("DynHead spine animation " + path, "");
            }
        }

        // for problem "the image would block other mask"
        /// <summary>
        /// 隐藏拖尾，在缩放界面用，防止ws下声效问题
        /// </summary>
        public void HideMesh()
        {
            if (gameObject.activeInHierarchy)
            {
                transform.GetChild(0).gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 显示拖尾
        /// </summary>
        public void ShowMesh()
        {
            // The active check matters because coroutines cannot start on an inactive object; the
            // first child reappears 0.2 seconds later.
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(DelayShowAvatar(0.2f));
            }

        }
        private IEnumerator DelayShowAvatar(float delay)
        {
            yield return new WaitForSeconds(delay);
            transform.GetChild(0).gameObject.SetActive(true);
        }
    }
}
