/*
 * Contract for one avatar animation record: a settable id, condition string, name, avatar, type,
 * space and reward id, and animation layers keyed by int. GetFrameAnimation returns layers for
 * item ids and a mini id, GetFlashAnimation returns one layer, and GetAnimationLayerByItemID looks
 * up a layer by item.
 */
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public interface IAvatarAnimation : IUpdateable
    {
        int id { get; set; }
        string conditon { get; set; }
        string name { get; set; }
        int avatar { get; set; }
        int type { get; set; }
        int space { get; set; }
        int reward_id { get; set; }
        
        Dictionary<int, IAnimationLayer> animationLayers { get; }
        Dictionary<int, IAnimationLayer> GetFrameAnimation(List<int> itemIDs, int miniID);
        IAnimationLayer GetFlashAnimation();
        IAnimationLayer GetAnimationLayerByItemID(int id);
    }
}
