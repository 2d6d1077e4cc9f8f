/*
 * The friends highscore list shown in a Facebook container once the player is logged in. AddScore
 * adds one row (a copy of itemPrefab) for a friend; when the last of count rows is in, the list is
 * laid out. A press on a row's send button reports that friend's Facebook id through
 * onItemClicked, and the send-to-all button raises onSendToAll. SetContentAvailable shows the list
 * or the empty note, the send-to-all button, and whether it sends energy or lives.
 */
using System;
using System.Collections.Generic;
using Alsanor.Strange.Mediators;
using UnityEngine;

namespace TorreDor
{
    public class HighscoreView : MediatableView, IHighscoreView
    {
        public UILabel title;
        public UILabel buttonLabel;
        public UIGrid grid;
        public GameObject itemPrefab;
        public GameObject contentNode;
        public GameObject noContentNode;
        public GameObject sendToAllButton;
        public GameObject lifeIcon;
        public GameObject energyIcon;

        public event Action onSendToAll;
        public event Action<string> onItemClicked;

        private readonly List<HighscoreItemView> _items = new List<HighscoreItemView>();
        private string _thousandsSeparator = ",";

        public string thousandsSeparator
        {
            set { _thousandsSeparator = value; }
        }

        public string titleText
        {
            set { title.text = value; }
        }

        public string buttonText
        {
            set { buttonLabel.text = value; }
        }

        public void AddScore(HighscoreItemData itemData, int centerOnIndex, int count)
        {
            GameObject row = NGUITools.AddChild(grid.gameObject, itemPrefab);
            row.name = itemData.index.ToString("D3");
            row.SetActive(true);
            HighscoreItemView item = row.GetComponent<HighscoreItemView>() ?? row.AddComponent<HighscoreItemView>();
            item.Init(itemData, _thousandsSeparator);
            item.onClick += OnItemClicked;
            _items.Add(item);
            if (_items.Count >= count)
            {
                grid.Reposition();
            }
        }

        public void Clear()
        {
            foreach (HighscoreItemView item in _items)
            {
                if (item != null)
                {
                    item.onClick -= OnItemClicked;
                    NGUITools.Destroy(item.gameObject);
                }
            }
            _items.Clear();
        }

        public void SetContentAvailable(bool isContentAvailable, bool useEnergy, bool showSendToAllButton)
        {
            contentNode.SetActive(isContentAvailable);
            noContentNode.SetActive(!isContentAvailable);
            sendToAllButton.SetActive(isContentAvailable && showSendToAllButton);
            energyIcon.SetActive(useEnergy);
            lifeIcon.SetActive(!useEnergy);
        }

        public void OnSendToAll()
        {
            if (onSendToAll != null)
            {
                onSendToAll();
            }
        }

        private void OnItemClicked(string facebookId)
        {
            if (onItemClicked != null)
            {
                onItemClicked(facebookId);
            }
        }
    }
}
