/*
 * Contract for looking up avatar animations either by id, or by avatar id, item ids, mini id and a
 * type string.
 */
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public interface IAvatarAnimationList : IUpdateable
    {
        IAvatarAnimation GetAnimationOfType(int avatarID, List<int> itemIDs, int miniID, string type);
        IAvatarAnimation GetAnimationByID(int id);
    }
}
