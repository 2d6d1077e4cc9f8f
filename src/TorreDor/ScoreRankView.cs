/*
 * A slide-in panel that shows five leaderboard rows at a time. currPos holds its vertical
 * position: Refresh parks it at -400, PopIn slides it from -360 up to 0, and PopOut slides it down
 * before Close returns the rows to the UIPrefab pool and raises OnDeleteDone. RefreshPlayerRank
 * stores the sorted score dictionary and shows the first group; FirstGroup and LastGroup switch
 * between ranks 1 to 5 and 6 to 10.
 */
using System;
using PathologicalGames;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
    public class ScoreRankView : WireableView, IScoreRankView
    {
        public event Action onLoginFacebook;
        public event Action OnDeleteDone;

        [HideInInspector]
        public float delayShow = 0;
        public string userHead { get; set; }
        public string userName { get; set; }
        public ScoreRankPlayer playerPrefab;
        public UIGrid grid;
        public GameObject arrowLeft;
        public GameObject arrowRight;
        public GameObject fbBt;
        private IDictionary<long, PlayerScore> playerDic = null;
        /// <summary>
        /// Units moved per frame; PopOut uses 1.2 times this, truncated to 36.
        /// </summary>
        int moveStep = 30;
        private Transform _trans;
        private int currPos = 0;
        private IImageCachingService imageCaching;
        /// <summary>
        /// True when the dictionary carries the NPC marker under key 0; the right arrow then never
        /// shows.
        /// </summary>
        private bool isNPCScore = false;

        private Transform trans
        {
            get
            {
                if (_trans == null)
                {
                    _trans = transform;
                }
                return _trans;
            }
        }

        public override void Refresh()
        {
            currPos = -400;
            StopAllCoroutines();
            trans.localPosition = new Vector3(0, currPos);
        }

        public void OnDelete(){
            // Above -200 counts as shown, so the panel animates out; otherwise the rows are
            // despawned at once. Both paths end in OnDeleteDone.
            if (gameObject.activeInHierarchy && currPos > -200)
            {
                StopAllCoroutines();
                StartCoroutine(PopOut());
            }else{
                Close();
            }
        }

        public void OnPopIn(float delay = 0f)
        {
            // this == null catches a destroyed Unity object, and a panel already above -200 is not
            // popped in again.
            if (this == null || !gameObject.activeInHierarchy || currPos > -200) return;
            StopAllCoroutines();
            StartCoroutine(PopIn(delay));
        }

        //回收物体到缓存集合
        private void Close()
        {
            // Every row is detached from the grid and returned to the UIPrefab pool before the
            // hide completes.
            ScoreRankPlayer[] children = grid.GetComponentsInChildren<ScoreRankPlayer>();
            for (int i = 0; children!=null && i < children.Length; i++)
            {
                children[i].transform.SetParent(null);
                PoolManager.Pools["UIPrefab"].Despawn(children[i].transform);
            }
            OnDeleteDone();
        }

        private System.Collections.IEnumerator PopIn(float delay)
        {
            if (delay > 0.01f)
            {
                yield return new WaitForSeconds(delay);
            }
            currPos = -360;
            // Steps of 30 from -360 reach 0 after 12 frames; Math.Min clamps the last step.
            while (currPos < 0)
            {
                currPos = Math.Min(0, currPos + moveStep);
                trans.localPosition = new Vector3(0, currPos);
                yield return new WaitForEndOfFrame();
            }
        }

        private System.Collections.IEnumerator PopOut()
        {
            currPos = 0;
            // Goes 0, -36 and on down to -360 in ten frames, then closes.
            while (currPos > -360)
            {
                currPos -= (int)(moveStep * 1.2f);
                trans.localPosition = new Vector3(0, currPos);
                yield return new WaitForEndOfFrame();
            }
            Close();
        }

        public void RefreshPlayerRank(IDictionary<long, PlayerScore> players, IImageCachingService _imageCaching, bool _isNPCScore)
        {
            imageCaching = _imageCaching;
            playerDic = players;
            isNPCScore = _isNPCScore;
            FirstGroup();
        }

        public void LastGroup()
        {
            // Count includes the null under key 0 in NPC lists; ShowPlayers skips that entry.
            if (playerDic == null || playerDic.Count < 6) return;
            ShowPlayers(6);
            arrowLeft.SetActive(true);
            arrowRight.SetActive(false);
        }

        public void FirstGroup()
        {
            if (this == null) return;
            ShowPlayers(1);
            arrowLeft.SetActive(false);
            // The right arrow shows only for non-NPC lists with more than five entries.
            arrowRight.SetActive(playerDic != null && !isNPCScore && playerDic.Count > 5);
        }

        public void ShowFBBt(bool show)
        {
        }

        public void OnLoginFacebook()
        {
            if (onLoginFacebook != null)
            {
                onLoginFacebook();
            }
        }

        /// <summary>
        /// Rank counts only non-null entries in ascending key order, and rows ranked start to
        /// start+4 are spawned; for example, start 6 shows ranks 6 to 10. Old rows are despawned
        /// first, so repeated calls do not stack.
        /// </summary>
        private void ShowPlayers(int start)
        {
            if (grid == null) return;
            ScoreRankPlayer[] children = grid.GetComponentsInChildren<ScoreRankPlayer>();
            for (int i = 0; children != null && i < children.Length; i++)
            {
                children[i].transform.SetParent(null);
                PoolManager.Pools["UIPrefab"].Despawn(children[i].transform);
            }
            if (playerDic == null) return;
            int rank = 0;
            foreach (KeyValuePair<long, PlayerScore> item in playerDic)
            {
                if (item.Value == null) continue;
                rank++;
                if (rank < start)
                {
                    continue;
                }
                if (rank >= start + 5)
                {
                    break;
                }
                if (rank > playerDic.Count)
                {
                    break;
                }

                item.Value.rank = rank;
                AddPlayer(item.Value);
            }
            grid.repositionNow = true;
            NGUITools.MarkParentAsChanged(grid.gameObject);
        }

        private void AddPlayer(PlayerScore player)
        {
            Transform spawned = PoolManager.Pools["UIPrefab"].Spawn(playerPrefab.name, grid.transform);
            spawned.transform.localScale = Vector3.one;
            spawned.transform.localPosition = Vector3.zero;
            spawned.transform.localRotation = Quaternion.identity;

            ScoreRankPlayer playerComp = spawned.GetComponent<ScoreRankPlayer>();
            // A zero-padded rank such as 03 as the object name, so names compare in rank order.
            spawned.name = player.rank.ToString("D2");
            playerComp.nameLabel.text = player.self ? userName : player.name;
            // "#,###" formats 0 as an empty string, hence the explicit "0"; 12345 becomes 12,345
            // with a comma group separator.
            playerComp.scoreLabel.text = player.score > 0 ? player.score.ToString("#,###") : "0";
            // The player's own row uses the view's userName and userHead instead of the stored
            // name and avatar.
            playerComp.SetHead(player.self ? userHead : player.avatar, ScoreRankPlayerSize.small);
            playerComp.SetRank(player.rank);

            playerComp.selfLabel.SetActive(player.self);
            spawned.gameObject.SetActive(true);
        }
    }
}
