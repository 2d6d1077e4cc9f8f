/*
 * Describes one avatar animation loaded from a JSON node. Update reads a body layer and tshirt,
 * mini, hat and hand layers into a dictionary keyed by item id, along with the animation's id,
 * name, avatar, condition and type. GetFrameAnimation builds a set keyed by layer number from
 * equipped item ids, an optional mini item and the body layer. GetFlashAnimation returns only the
 * body layer. Update must run before either getter, because both look up the body entry stored
 * under BODY_ITEM_ID.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public class AvatarAnimation : IAvatarAnimation,IUpdateable
    {
        public static int TYPE_FRAME = 1;
        public static int TYPE_FLASH = 2;

        /// <summary>
        /// Dictionary key for the body layer, which has no item id field of its own in the JSON
        /// data.
        /// </summary>
        public static int BODY_ITEM_ID = -1;

        public const string IDLE = "idle";
        public const string ASERU = "aseru";
        public const string COMBO = "combo";
        public const string SKILL = "skill";

        public int id { get; set; }

        public string conditon { get; set; }

        public string name { get; set; }

        public int avatar { get; set; }

        public int type { get; set; }

        public int space { get; set; }

        public int reward_id { get; set; }


       
        /// <summary>
        /// Keyed by item id, so if two parts read in Update share an item id, the part read later
        /// replaces the earlier one.
        /// </summary>
        private Dictionary<int, IAnimationLayer> _animationLayers = new Dictionary<int, IAnimationLayer>();

        public Dictionary<int, IAnimationLayer> animationLayers
        {
            get
            {
                return _animationLayers;
            }
        }

        /// <summary>
        /// The result is keyed by layer number, so a later item on the same layer replaces an
        /// earlier one. The mini is applied after the item list and the body last, so the body wins
        /// any layer clash. For example, items on layers 2 and 3 plus the body on layer 0 yield
        /// three entries.
        /// </summary>
        public Dictionary<int,IAnimationLayer> GetFrameAnimation(List<int> itemIDs, int miniID)
        {
            Dictionary<int, IAnimationLayer> frameLayers = new Dictionary<int, IAnimationLayer>();

            IAnimationLayer animationLayer = null;

            for (int i = 0; i < itemIDs.Count; i++)
            {
                animationLayer = GetAnimationLayerByItemID(itemIDs[i]);

                if (animationLayer != null)
                    frameLayers[animationLayer.layer] = animationLayer;
            }

            // A miniID of 0 or below means no mini item is added.
            if (miniID > 0)
            {
                animationLayer = GetAnimationLayerByItemID(miniID);

                if (animationLayer != null)
                    frameLayers[animationLayer.layer] = animationLayer;
            }

            var bodyLayer = GetAnimationLayerByItemID(BODY_ITEM_ID);
            frameLayers[bodyLayer.layer] = bodyLayer;
          
            return frameLayers;
        }

        public IAnimationLayer GetFlashAnimation()
        {
            return GetAnimationLayerByItemID(BODY_ITEM_ID);
        }

    

        /// <summary>
        /// Returns null instead of throwing when the item id has no layer, which lets
        /// GetFrameAnimation skip equipped items that this animation does not draw.
        /// </summary>
        public IAnimationLayer GetAnimationLayerByItemID(int id)
        {
            if (animationLayers.ContainsKey(id))
            {
                return animationLayers[id];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Overwrites layers keyed by the item ids in data but never clears the dictionary, so
        /// layers stored by an earlier call under other ids remain.
        /// </summary>
        public void Update(JSONNode data)
        {
            var anime = data.GetString("body_ani", null);
            var fpaps = data.GetInt("body_fraps");
            var layer = data.GetInt("body_layer");
            var item_id = BODY_ITEM_ID;

            var aLayer = new AnimationLayer
            {
                animationName = anime,
                fpaps = fpaps,
                layer = layer,
                item_id = item_id
            };
            animationLayers[aLayer.item_id] = aLayer;

            anime = data.GetString("tshirt_ani", null);
            layer = data.GetInt("tshirt_layer");
            item_id = data.GetInt("tshirt_id");
            fpaps = data.GetInt("tshirt_fraps");

            aLayer = new AnimationLayer
            {
                animationName = anime,
                fpaps = fpaps,
                layer = layer,
                item_id = item_id
            };
            animationLayers[aLayer.item_id] = aLayer;

            anime = data.GetString("mini_ani", null);
            item_id = data.GetInt("mini_id");
            layer = data.GetInt("mini_layer");
            fpaps = data.GetInt("mini_fraps");

            aLayer = new AnimationLayer
            {
                animationName = anime,
                fpaps = fpaps,
                layer = layer,
                item_id = item_id
            };

            animationLayers[aLayer.item_id] = aLayer;

            anime = data.GetString("hat_ani", null);
            item_id = data.GetInt("hat_id");
            layer = data.GetInt("hat_layer");
            fpaps = data.GetInt("hat_fraps");

            aLayer = new AnimationLayer
            {
                animationName = anime,
                fpaps = fpaps,
                layer = layer,
                item_id = item_id
            };

            animationLayers[aLayer.item_id] = aLayer;

            anime = data.GetString("hand_ani", null);
            fpaps = data.GetInt("hand_fraps");
            item_id = data.GetInt("hand_id");
            layer = data.GetInt("hand_layer");

            aLayer = new AnimationLayer
            {
                animationName = anime,
                fpaps = fpaps,
                layer = layer,
                item_id = item_id
            };

            animationLayers[aLayer.item_id] = aLayer;

            id = data.GetInt("id");

            name = data.GetString("name", null);

            avatar = data.GetInt("avatar");

            conditon = data.GetString("condition", null);

            type = data.GetInt("type");

            // space is fixed at 1 rather than read from the data.
            space = 1;
        }
    }
}
