/*
 * Drives a layered sprite animation built from child UISprites whose names are integers. Awake
 * gathers the children once and sorts them by that number. SetAnimationLayer then maps each
 * numbered layer to the dictionary entry with the same key, starts its frame animation and
 * switches on a paired shadow sprite. The sorted list is shared state: the lowest-numbered sprite
 * supplies the material and the spriteAnimation property, and the last sprite serves as the body
 * shadow.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace TorreDor
{
    public class FrameAnimation : MonoBehaviour
    {
        private const int DELTA_SHADOW = 7;

        private List<UISprite> animationLayers;

        private void Awake()
        {
            UISprite[] sprs = this.GetComponentsInChildren<UISprite>();

            animationLayers = new List<UISprite>(sprs);
            // The sort is ascending by the integer value of each sprite name, so every child name
            // must parse as an integer or Awake throws.
            animationLayers.Sort(new LayerCompare());
        }

        public Material GetMaterial()
        {
            if (animationLayers != null && animationLayers.Count > 0)
            {
                return animationLayers[0].material;
            }

            return null;
        }

        public void SetAnimationLayer(Dictionary<int, IAnimationLayer> aniData, int baseDepth = 0, bool isLoop = true)
        {
            int index = 0;

            UISprite spr, shadowSpr;

            if (aniData.Count > 0)
            {
                // With 15 sprites, index 14 becomes the body shadow and index 7 is hidden. The
                // loop then pairs layers 0–6 with shadows 7–13, so index 7 can be switched back on
                // as the shadow of layer 0.
                int shadowIndex = animationLayers.Count - 1;

                shadowSpr = animationLayers[shadowIndex];
                shadowSpr.gameObject.SetActive(true);
                shadowSpr.depth = -1 + baseDepth;
                shadowSpr.spriteName = "shadow_body";

                shadowSpr = animationLayers[shadowIndex / 2];
                shadowSpr.gameObject.SetActive(false);
            }

            for (int i = 0; i + DELTA_SHADOW < animationLayers.Count - 1; ++i)
            {
                spr = animationLayers[i];
                shadowSpr = animationLayers[i + DELTA_SHADOW];

                // The trimmed sprite name is the key looked up in aniData; a layer without an
                // entry is hidden together with its shadow.
                index = int.Parse(spr.name.Trim());

                if (aniData.ContainsKey(index))
                {
                    var layer = aniData[index];

                    spr.gameObject.SetActive(true);
                    spr.depth = spr.depth + baseDepth;
                    spr.spriteName = layer.animationName + "_01";
                    UISpriteAnimation spriteAnmation = spr.GetComponent<UISpriteAnimation>();

                    spriteAnmation.loop = isLoop;
                    spriteAnmation.framesPerSecond = layer.fpaps;
                    spriteAnmation.namePrefix = layer.animationName;
                    spriteAnmation.RebuildSpriteList();
                    spriteAnmation.Play();

                    shadowSpr.gameObject.SetActive(true);
                    shadowSpr.depth = -1 + baseDepth;
                    shadowSpr.spriteName ="shadow_" + layer.animationName;
                }
                else
                {
                    spr.gameObject.SetActive(false);
                    shadowSpr.gameObject.SetActive(false);
                }
            }
        }

        public UISpriteAnimation spriteAnimation
        {
            get
            {
                if (animationLayers.Count > 0)
                {
                    if (animationLayers[0] != null)
                    {
                        return animationLayers[0].GetComponent<UISpriteAnimation>();
                    }
                    return null;
                }

                return null;
            }
        }

        public string currentState { get; set; }
    }

    class LayerCompare : IComparer<UISprite>
    {
        #region IComparer[UISprite] メンバ

        public int Compare(UISprite x, UISprite y)
        {
            int nDepthX = int.Parse(x.name);
            int nDepthY = int.Parse(y.name);

            return nDepthX.CompareTo(nDepthY);
        }

        #endregion
    }
}
