/*
 * The official ranking of an event day: the three official players' scores for the day and the
 * player's among them. UpdateOfficialItems orders them by score and shows each score; onRangeComplete
 * gives the player's place once the list is shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
    public class OfficialRankView : WireableView, IOfficialRankView
    {
        public event Action onClose;
        public event Action<int> onRangeComplete;

        public UILabel titleLabel;
        public UILabel[] scoreLabels;
        public GameObject flower;

        public string titleText
        {
            set { titleLabel.text = value; }
        }

        public List<OfficialRankItemData> items { get; private set; }

        public void UpdateOfficialItems(OfficialRankData package, int type, int playerScore, ILocalizationService localization, ISettings settings, bool showFlower)
        {
            items = new List<OfficialRankItemData>();
            int[] scores = { package.score1, package.score2, package.score3 };
            for (int i = 0; i < scores.Length; i++)
            {
                var item = new OfficialRankItemData();
                item.official_id = (i + 1).ToString();
                item.score = scores[i];
                items.Add(item);
            }
            var player = new OfficialRankItemData();
            player.score = playerScore;
            items.Add(player);
            items.Sort();
            for (int i = 0; i < items.Count && i < scoreLabels.Length; i++)
            {
                scoreLabels[i].text = items[i].score.ToString();
            }
            NGUITools.SetActive(flower, showFlower);
            if (onRangeComplete != null)
            {
                onRangeComplete(items.IndexOf(player) + 1);
            }
        }

        public void OnClose()
        {
            if (LockUI() && onClose != null)
            {
                onClose();
            }
        }
    }
}
