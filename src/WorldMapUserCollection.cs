/*
 * Places friends' profile pictures beside the level nodes of one world map, reusing one picture
 * object per Facebook ID across calls. SetUserData hides every existing picture, then shows up to
 * three per level for users whose max level lies in this map, stacking them by an offset. The
 * local player's picture goes to the avatar instead. RemoveAll destroys the child objects and
 * forgets the cached pictures and counts.
 */
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using TorreDor;


public class WorldMapUserCollection : MonoBehaviour
{

    const int MAX_FRIEND_IMAGES_PER_NODE = 3;

    private Dictionary<string, WorldMapUserPic> _friendPictures = new Dictionary<string, WorldMapUserPic>();
    private Dictionary<int, int> _friendCountPerLevel = new Dictionary<int, int>();
    public GameObject userPicPrefab;
    public WorldMapAvatar _avatar;

    public void SetUserData(List<FacebookUserViewData> userData, WorldMapPath_New map)
    {
        // A null list leaves the current pictures as they are.
        if (userData == null) return;

        _friendCountPerLevel.Clear();

        foreach (var oldPic in _friendPictures.Values)
        {
            oldPic.gameObject.SetActive(false);
        }

        int count;
        WorldMapUserPic pic;

        foreach (var user in userData)
        {
            if (map.isLevelInMap(user.maxLevelIndex) == false) continue;

            if (user.isLocalPlayer)
            {
                this.SetLocalePlayer(user);
                continue;
            }

            // TryGetValue leaves count at 0 for a level with no pictures yet. A fourth friend on
            // the same level is skipped.
            _friendCountPerLevel.TryGetValue(user.maxLevelIndex, out count);

            if (count >= MAX_FRIEND_IMAGES_PER_NODE) continue;

            _friendCountPerLevel[user.maxLevelIndex] = count + 1;
            user.position = map.GetPassedLevelNodePosition(user.maxLevelIndex);

            if (!_friendPictures.TryGetValue(user.facebookId, out pic))
            {
                var go = Object.Instantiate(userPicPrefab);
                go.transform.parent = transform;

                pic = go.GetComponent<WorldMapUserPic>();

                _friendPictures[user.facebookId] = pic;
            }

            pic.gameObject.SetActive(true);
            pic.SetSprite(user.facebookPicture);
            // Only the first picture on a node gets the arrow. Later ones are shifted by
            // FRIEND_PICTURE_OFFSET times their stack position, so the third sits two offsets
            // away.
            pic.SetArrow(count == 0);
            pic.SetDepth(count);
            pic.transform.localPosition = transform.InverseTransformPoint(user.position) + WorldMapUserPic.FRIEND_PICTURE_OFFSET * count;
        }
    }

    private void SetLocalePlayer(FacebookUserViewData user)
    {
        _avatar.SetUserPicture(user.facebookPicture);
    }

    public void RemoveAll()
    {
        foreach (Transform child in transform)
        {
            Destroy(child.gameObject);
        }

        _friendCountPerLevel.Clear();
        _friendPictures.Clear();
    }
}
