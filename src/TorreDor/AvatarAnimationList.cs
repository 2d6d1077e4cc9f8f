/*
 * Indexes avatar animations parsed from a JSON content collection, both by animation id and by
 * avatar id. GetAnimationOfType filters an avatar's animations against the equipped items plus an
 * optional mini item. It then picks one whose name matches, preferring an animation whose item
 * condition is met over an unconditional default. A condition is a list of item ids separated by
 * '|' and is met when any listed item is present.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public class AvatarAnimationList : IAvatarAnimationList,IUpdateable
    {
        public Dictionary<int, List<IAvatarAnimation>> avatar_animations_map = new Dictionary<int, List<IAvatarAnimation>>();

        public Dictionary<int, IAvatarAnimation> animations = new Dictionary<int, IAvatarAnimation>();

        /// <summary>
        /// Builds an ordered list: first the conditional animations whose condition matches
        /// itemIDs, then every unconditional one. Returns null for an avatar with no animations.
        /// </summary>
        private List<IAvatarAnimation> GetAnimationsOfAvatar(int avatarID, List<int> itemIDs)
        {
            if (avatar_animations_map.ContainsKey(avatarID))
            {
                List<IAvatarAnimation> new_animations = new List<IAvatarAnimation>();
                List<IAvatarAnimation> animations = avatar_animations_map[avatarID];

                for (int i = 0; i < animations.Count; i++)
                {
                    var anim = animations[i];

                    if (anim.conditon.Trim() != "" && IsConditonOK(anim.conditon.Trim(), itemIDs))
                    {
                        new_animations.Add(anim);
                    }
                }

                for (int i = 0; i < animations.Count; i++)
                {
                    var anim = animations[i];

                    if (anim.conditon.Trim() == "")
                    {
                        new_animations.Add(anim);
                    }
                }

                return new_animations;
            }

            return null;

        }

        /// <summary>
        /// Conditional matches come first in the list, so the first name match on one of them ends
        /// the search. An unconditional match only becomes the fallback. For example, with items
        /// [5, 9] and two combo animations with conditions "9" and "", the "9" one is returned.
        /// With no name match or an unknown avatar, the result is null.
        /// </summary>
        public IAvatarAnimation GetAnimationOfType(int avatarID, List<int> avatarItems, int miniID, string type)
        {
            List<int> itemIDs = new List<int>();
            itemIDs.AddRange(avatarItems);

            // The mini item counts toward condition checks like any equipped item.
            if (miniID > 0)
            {
                itemIDs.Add(miniID);
            }

            IAvatarAnimation default_anim = null;

            var animations = GetAnimationsOfAvatar(avatarID, itemIDs);

            if (animations != null)
            {
                for (int i = 0; i < animations.Count; i++)
                {
                    var anim = animations[i];

                    if (anim.name.Trim() == type.Trim())
                    {
                        if (anim.conditon.Trim() == "")
                        {
                            default_anim = anim;
                        }
                        else
                        {
                            if (IsConditonOK(anim.conditon, itemIDs))
                            {
                                default_anim = anim;
                                break;
                            }
                        }
                    }
                }
            }

            return default_anim;
        }


        /// <summary>
        /// For example, condition "12|40" with items [40] is met. A part that is not an integer
        /// makes int.Parse throw a FormatException.
        /// </summary>
        private bool IsConditonOK(string condition, List<int> itemIDs)
        {
            string cd = condition.Trim();

            if (cd == "")
                return true;

            if (itemIDs == null)
                return false;

            string[] conditions = cd.Split('|');

            for (int i = 0; i < conditions.Length; i++)
            {
                var itemid = int.Parse(conditions[i]);
                if (itemIDs.Contains(itemid)) return true;
            }

            return false;
        }

        public IAvatarAnimation GetAnimationByID(int id)
        {
            // Throws KeyNotFoundException for an id that the last Update did not load.
            return animations[id];
        }

        /// <summary>
        /// Clears both indexes first, so each call replaces the whole set. If an animation id
        /// repeats, animations keeps only the last entry, but both stay in the avatar's list.
        /// </summary>
        public void Update(JSONNode data)
        {
            avatar_animations_map.Clear();
            animations.Clear();

            var animation_collection = data.GetCollection("content");

            foreach (var child in animation_collection)
            {
                var animation = new AvatarAnimation();
                animation.Update(child);
                animations[animation.id] = animation;


                if (avatar_animations_map.ContainsKey(animation.avatar))
                {
                    avatar_animations_map[animation.avatar].Add(animation);
                }
                else
                {
                    var list = new List<IAvatarAnimation>();
                    list.Add(animation);
                    avatar_animations_map[animation.avatar] = list;
                }
            }
        }
    }
}
