/*
 * Builds and drives one segment of the world-map path. Start turns each child of the
 * WorldMapPathNodes object into a level node. It uses a pre-placed lock or boss node when one
 * matches the level, or else a copy of the WorldMapList template, and attaches hidden picture and
 * heart bubbles to each node. The views go into _levelViews, indexed by the node's numeric name
 * minus one. Later updates for stars, bubbles, hearts, friends and positions walk that array and
 * treat slot i as level startLevel + i. isInit is set only at the end of Start and is checked only
 * by ResetNodeState; the other updaters simply assume Start has already filled the array.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TorreDor;

namespace TorreDor
{
    public class WorldMapPath_New : MonoBehaviour
    {
        /// <summary>
        /// startLevel is the first level of this segment. levelNum is replaced in Start by the
        /// number of nodes found.
        /// </summary>
        [SerializeField]
        public int startLevel;
        [SerializeField]
        public int levelNum;

        private GameObject nodes;
        private WorldMapLevelView_New[] _levelViews;
        [HideInInspector] public bool _isLevelUnlockInited;
        [HideInInspector] public bool isInit;
        [HideInInspector] public WorldMapMiniLevelView miniLevel;

        private ScoreRankPlayer[] friends;
        private bool mapFriendChecked;

        [HideInInspector] public WorldMapAvatar _avatar;
        /// <summary>
        /// Start overwrites this whenever a node's interval differs, so it ends up holding the last
        /// node's value.
        /// </summary>
        private float ANIMATION_INTERVAL = 0.1f;
        #region 未解锁的关卡节点
        public WorldMapLevelLockView[] unlockLevelNodes;
        #endregion
        #region bossLevel
        public WorldMapBossLevelView[] bossNodes;
        #endregion

        /// <summary>
        /// HideMiniAnimation and ShowMiniAnimation toggle these together, skipping a null array and
        /// null entries.
        /// </summary>
        public GameObject[] miniAnimation;

        public void HideMiniAnimation()
        {
            int i = 0;
            if (miniAnimation != null)
            {
                for (i = 0; i < miniAnimation.Length; i++)
                {
                    if (miniAnimation[i] != null)
                    {
                        miniAnimation[i].SetActive(false);
                    }
                }
            }
        }

        public void ShowMiniAnimation()
        {
            int i = 0;
            if (miniAnimation != null)
            {
                for (i = 0; i < miniAnimation.Length; i++)
                {
                    if (miniAnimation[i] != null)
                    {
                        miniAnimation[i].SetActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// Linear search by levelNum that returns null when nothing matches; Start treats null as
        /// "use the template". unlockLevelNodes must be assigned.
        /// </summary>
        public WorldMapLevelLockView GetLockLevelNodeByLevel(int level)
        {
            var temp = 0;
            for (temp = 0; temp < unlockLevelNodes.Length; temp++)
            {
                var node = unlockLevelNodes[temp];
                if (node.levelNum == level)
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// Same search over boss nodes; bossNodes must be assigned.
        /// </summary>
        public WorldMapBossLevelView GetBossNodeByLevel(int level)
        {
            var temp = 0;
            for (temp = 0; temp < bossNodes.Length; temp++)
            {
                var node = bossNodes[temp];
                if (node.levelNum == level)
                {
                    return node;
                }
            }
            return null;
        }

        void Start()
        {
            // Requires a WorldMapPathNodes child and a WorldMapList parent; without either, Start
            // throws.
            nodes = GetComponentInChildren<WorldMapPathNodes>().gameObject;

            Transform nodeParent = nodes.transform;

            WorldMapList worldMapList = transform.GetComponentInParent<WorldMapList>();
            GameObject nodeTemplate = worldMapList.levelNode;

            // Each path point's name must parse as an integer from 1 to the child count, because
            // it becomes the array index; a gap in the names leaves a null slot.
            _levelViews = new WorldMapLevelView_New[nodeParent.childCount];

            Transform node = null;
            GameObject levelNode = null;
            WorldMapLevelView_New beginNode = null;
            WorldMapLevelView_New levelView = null;
            for (int i = 0; i < nodeParent.childCount; i++)
            {
                node = nodeParent.GetChild(i);
                // With startLevel 101, a point named "3" maps to level 103, and that level is what
                // the pre-placed lookup searches for.
                int curLevel = startLevel + int.Parse(node.name) - 1;
                levelView = GetLockLevelNodeByLevel(curLevel);
                if (levelView == null)
                {
                    levelView = GetBossNodeByLevel(curLevel);
                }
                if (levelView == null)
                {
                    levelNode = UnityEngine.Object.Instantiate<GameObject>(nodeTemplate);
                }
                else
                {
                    levelNode = levelView.gameObject;
                }
                // Clears the placeholder sprite so only the level node is drawn at this point.
                node.GetComponent<UISprite>().spriteName = "";
                //节点的名字 
                levelNode.name = node.name;
                levelNode.gameObject.SetActive(true);
                // An "_offset" object sits between the path point and the level node, so
                // node_offset can shift the node without moving the point. Later code reaches this
                // object through levelView.transform.parent.
                GameObject child = new GameObject();
                child.transform.SetParent(node);
                child.transform.localScale = Vector3.one;
                child.name = levelNode.name + "_offset";
                child.layer = levelNode.layer;
                levelNode.transform.SetParent(child.transform);
                levelNode.transform.localPosition = Vector3.zero;
                levelNode.transform.localScale = Vector3.one;

                // This is the local node number, not the global level.
                int level = int.Parse(levelNode.name);
                // Both bubbles start hidden, parented to the node at the offsets stored on their
                // own WorldMapBubbleInfo.
                var picBubblePreb = GameObject.Instantiate(worldMapList.picBubblePreb);
                var picBubbleInfo = picBubblePreb.GetComponent<WorldMapBubbleInfo>();
                picBubblePreb.SetActive(false);
                picBubblePreb.transform.SetParent(levelNode.transform);
                picBubblePreb.transform.localPosition = picBubbleInfo.bubbleOffset;
                picBubblePreb.transform.localScale = Vector3.one;
                //爱心奖励
                var heartBubblePreb = GameObject.Instantiate(worldMapList.heartBubblePreb);
                var heartBubbleInfo = heartBubblePreb.GetComponent<WorldMapBubbleInfo>();
                heartBubblePreb.SetActive(false);
                heartBubblePreb.transform.SetParent(levelNode.transform);
                heartBubblePreb.transform.localPosition = heartBubbleInfo.heartBubbleOffset;
                heartBubblePreb.transform.localScale = Vector3.one;

                beginNode = levelNode.GetComponent<WorldMapLevelView_New>();

                //调整位置
                child.transform.localPosition = beginNode.node_offset;

                //添加关卡节点
                beginNode.RewardNode = picBubblePreb;
                beginNode.RewardSprite = picBubbleInfo.sprite;
                beginNode.heartRewardNode = heartBubblePreb;

                if (ANIMATION_INTERVAL != beginNode.ANIMATION_INTERVAL)
                {
                    ANIMATION_INTERVAL = beginNode.ANIMATION_INTERVAL;
                }

                // A point named "3" fills slot 2 whatever startLevel is.
                _levelViews[level - 1] = beginNode;
            }
            // Overrides the inspector value with the real node count, which isLevelInMap depends
            // on.
            levelNum = _levelViews.Length;

            //添加小游戏节点
            miniLevel = GetComponentInChildren<WorldMapMiniLevelView>();

            // Gives every view its global levelIndex before isInit is raised.
            UpdateLevelNum();
            isInit = true;
        }

        /// <summary>
        /// 解锁关卡被点击
        /// </summary>
        /// <param name="lockNode"></param>
        public void OnLevelLockClicked(WorldMapLevelLockView lockNode)
        {
            WorldMapView_New worldMapView = transform.GetComponentInParent<WorldMapView_New>();
            if (worldMapView != null)
            {
                lockNode.PlayClickAnimation();
                // A lock tap forwards the lock's levelNum as it is, whereas a boss tap below
                // subtracts one before calling OnLevelClicked.
                worldMapView.OnLevelLockClicked(lockNode.levelNum);
            }
        }
        /// <summary>
        /// boss关卡被点击
        /// </summary>
        /// <param name="bossNode"></param>
        public void OnBossLevelClicked(WorldMapBossLevelView bossNode)
        {
            WorldMapView_New worldMapView = transform.GetComponentInParent<WorldMapView_New>();
            if (worldMapView != null)
            {
                bossNode.PlayClickAnimation();
                worldMapView.OnLevelClicked(bossNode.levelNum - 1);
            }
        }
        public void ResetNodeState()
        {
            if (!isInit)
                return;
            // Zeroes the stars on every node; a null slot would throw here.
            int count = this._levelViews.Length;
            for (int i = 0; i < count; i++)
            {
                this._levelViews[i].SetStars(0);
            }
        }

        private void ResetMapLayers(WorldMapPath_New map)
        {
            // The default GetComponentsInChildren skips inactive layers, so only active ones are
            // reset.
            var mapLayers = map.GetComponentsInChildren<WorldMapLayer>();
            foreach (var layer in mapLayers)
                layer.Reset();
        }

        public void UpdateLevelNum()
        {
            // Reads this same component's startLevel. With startLevel 101, the views get
            // levelIndex 101, 102 and so on.
            int currentLevel = GetComponent<WorldMapPath_New>().startLevel;
            for (int i = 0; i < _levelViews.Length; i++)
            {
                WorldMapLevelView_New levelView = _levelViews[i];
                levelView.levelIndex = currentLevel + i;
                levelView.RefreshLevelNumber();
            }
        }

        public bool isLevelInMap(int level)
        {
            // level is zero-based. Level 100 with startLevel 101 and levelNum 20 gives 101, inside
            // the range 101 to 120, so the result is true.
            int itemLevel = level + 1;
            int maxLevel = startLevel + levelNum;
            if (itemLevel >= startLevel && itemLevel < maxLevel)
                return true;
            return false;
        }

        #region 玩家通关并拿到星星后 播放动画
        /// <summary>
        /// 玩家通关并拿到星星后 播放动画
        /// </summary>
        /// <param name="newLevel"></param>
        /// <param name="newStarNum"></param>
        public void PlayNewLevelAnimation(int newLevel, int newStarNum)
        {
            // Every view whose global levelIndex equals newLevel plays the star animation.
            foreach (WorldMapLevelView_New levelView in _levelViews)
            {
                if (newLevel == levelView.levelIndex)
                {
                    levelView.PlayGAFAnimation(newStarNum);
                }
            }
        }
        #endregion
        #region 设置气泡的内容
        /// <summary>
        /// Keys are global levels. A view with no key gets an empty picture and a hidden bubble, so
        /// every node is rewritten on each call.
        /// </summary>
        public void UpdateLevelPicBubble(Dictionary<int, string> dicLevelPic)
        {
            for (int i = 0; i < _levelViews.Length; i++)
            {
                WorldMapLevelView_New levelView = _levelViews[i];
                int levelIndex = startLevel + i;
                if (dicLevelPic.ContainsKey(levelIndex))
                {
                    levelView.SetBubblePic(dicLevelPic[levelIndex], true);
                }
                else
                {
                    levelView.SetBubblePic("", false);
                }
            }
        }
        #endregion
        #region 设置爱心的内容
        public void UpdateHeartLevel(List<int> levels)
        {
            // A null list leaves all heart bubbles as they were; any other list rewrites every
            // node.
            if (levels == null)
                return;
            for (int i = 0; i < _levelViews.Length; i++)
            {
                WorldMapLevelView_New levelView = _levelViews[i];
                var level = startLevel + i;
                if (levels.Contains(level))
                {
                    levelView.SetHeartBubblePic(true);
                }
                else
                {
                    levelView.SetHeartBubblePic(false);
                }
            }
        }
        #endregion

        public void UpdateLevelProgress(int maxLevel, int[] starsPerLevel, int newLevel, int maxUnlockLevel)
        {
            int levelNum = _levelViews.Length;
            for (int i = 0; i < levelNum; i++)
            {
                WorldMapLevelView_New levelView = _levelViews[i];

                // A zero-based global index. Values from 10000 up are shifted down by 9000, so
                // level 10001 gives 10000 and reads starsPerLevel[1000].
                int levelIndex = startLevel + i - 1;
                if (levelIndex >= 10000) levelIndex -= 9000;

                if (levelIndex < starsPerLevel.Length)
                {
                    // The node being animated as newLevel keeps its state, so the star glow is not
                    // overwritten mid-animation.
                    if (newLevel != levelView.levelIndex)
                    {
                        //获得动画中的关卡节点不播放星星发光
                        levelView.SetStars(starsPerLevel[levelIndex]);
                    }
                }
                else
                {
                    int state = 0;
                    // Past the end of starsPerLevel, only the node right after maxLevel gets a
                    // nonzero state. A lock node gets 8 when maxUnlockLevel reaches it and 7
                    // otherwise; other node types get 4. Every later node gets 0.
                    if (levelView.levelIndex == maxLevel + 1)
                    {
                        //超出计算范围的下一关节点状态
                        if (levelView.nodeType == LEVEL_TYPE.LOCK)
                        {
                            if (maxUnlockLevel >= levelView.levelIndex)
                                state = 8;
                            else
                                state = 7;
                        }
                        else
                        {
                            state = 4;
                        }
                    }
                    levelView.SetStars(state);
                }
            }
        }

        public Vector3 GetMaxLevelNodePosition(int maxLevel, int maxLockLevel)
        {
            // If the next level is a lock node beyond maxLockLevel, the target moves back one
            // level, never below 0.
            WorldMapLevelLockView nextLockLevelView = GetLockLevelNodeByLevel(maxLevel + 1);
            if (nextLockLevelView != null && nextLockLevelView.levelIndex > maxLockLevel)
            {
                maxLevel = (maxLevel - 1) >= 0 ? maxLevel - 1 : 0;
            }
            int tmpLevel = maxLevel + 1;
            if (_levelViews != null && maxLevel >= 0)
            {
                // With maxLevel 105 and startLevel 101 the index is 5. The method returns the
                // "_offset" parent's position in this path's local space, raised 140 units, and
                // zero when the index falls outside the segment.
                int index = tmpLevel - startLevel;
                if (index >= 0 && index < _levelViews.Length)
                {
                    Transform parentTransform = _levelViews[index].transform.parent.transform;
                    Vector3 pos = transform.InverseTransformPoint(parentTransform.position);
                    return new Vector3(pos.x, pos.y + 140, pos.z);
                }
                else
                {
                    return Vector3.zero;
                }
            }
            else
            {
                return Vector3.zero;
            }
        }

        public Vector3 GetPassedLevelNodePosition(int maxLevel)
        {
            // Same calculation as GetMaxLevelNodePosition without the lock-node step back.
            int tmpLevel = maxLevel + 1;
            if (_levelViews != null && maxLevel >= 0)
            {
                int index = tmpLevel - startLevel;
                if (index >= 0 && index < _levelViews.Length)
                {
                    Transform parentTransform = _levelViews[index].transform.parent.transform;
                    Vector3 pos = transform.InverseTransformPoint(parentTransform.position);
                    return new Vector3(pos.x, pos.y + 140, pos.z);
                }
                else
                {
                    return Vector3.zero;
                }
            }
            else
            {
                return Vector3.zero;
            }
        }

        #region 好友
        public void ClearMapFriends()
        {
            // The flag is cleared even when no heads exist, so the next SetMapFriends call runs
            // again.
            mapFriendChecked = false;
            if (friends == null)
                return;

            for (int i = 0; i < friends.Length; i++)
            {
                if (friends[i] == null)
                    continue;
                UnityEngine.Object.Destroy(friends[i].gameObject);
                friends[i] = null;
            }
        }

        public void SetMapFriends(Dictionary<int, List<FriendData>> friendsDic, GameObject prefab, IImageCachingService imageCache)
        {
            try
            {
                // Runs once until ClearMapFriends resets the flag. The flag is set only after the
                // dictionary and prefab checks pass, so a call with null arguments does not block
                // a later one.
                if (mapFriendChecked)
                    return;

                if (friendsDic == null)
                {
                    Debug.LogError("SetMapFriends friendsDic is null");
                    return;
                }

                if (null == prefab)
                {
                    Debug.LogError("SetMapFriends prefab is null");
                    return;
                }

                mapFriendChecked = true;

                if (_levelViews == null || _levelViews.Length == 0)
                {
                    Debug.LogError("_levleVies is null");
                    return;
                }

                if (friends == null)
                {
                    friends = new ScoreRankPlayer[_levelViews.Length];
                }

                // Uses the same 9000 shift as UpdateLevelProgress, but keys are one-based. Slot i
                // looks up i + newStartLv, so startLevel 10001 and i 0 look up 1001.
                int newStartLv = startLevel;
                if (startLevel >= 10000)
                {
                    newStartLv -= 9000;
                }

                for (int i = 0; i < _levelViews.Length; i++)
                {
                    if (friendsDic.ContainsKey(i + newStartLv))
                    {
                        var friend = friendsDic[i + newStartLv];
                        if (friend == null || friend.Count <= 0)
                        {
                            Debug.LogError("SetMapFriends friendsDic[i + startLevel] is null");
                            continue;
                        }
                        // Only the first friend listed for a level gets a head.
                        var data = friend[0];
                        if (data == null)
                        {
                            Debug.LogError("SetMapFriends data null");
                            continue;
                        }

                        WorldMapLevelView_New levelView = _levelViews[i];

                        if (null == levelView)
                        {
                            Debug.LogError("SetMapFriends levelView null");
                            continue;
                        }

                        GameObject rankObj = GameObject.Instantiate(prefab);
                        rankObj.SetActive(true);
                        var friendHead = rankObj.GetComponent<ScoreRankPlayer>();
                        friendHead.SetHead(data.avatar.ToString(), ScoreRankPlayerSize.small);
                        var rank = rankObj.transform;
                        // The head is placed under the "_offset" parent, left of the node at
                        // (-122, -10, 0).
                        rank.SetParent(levelView.transform.parent);
                        rank.localScale = Vector3.one;
                        rank.localPosition = new Vector3(-122, -10, 0);

                        friends[i] = friendHead;
                    }
                }
            }
            catch (Exception)
            {
                Debug.LogError("SetMapFriends exception ");
            }
        }
        #endregion
    }
}
