/*
 * One tab of the mission screen's tab strip (daily missions, single charge, total charge, a cost
 * group, total collect). InitTab sets its title, the number of rewards waiting on it and its kind;
 * costTypeId says which cost group a cost tab shows. The number shows as a badge while above zero;
 * RefreshNum counts one reward taken. A press reports the tab through onClick.
 */
using System;
using UnityEngine;

namespace TorreDor
{
    public class PayCheckTab : MonoBehaviour
    {
        public UILabel titleLabel;
        public UILabel selectedTitleLabel;
        public UILabel numLabel;
        public GameObject numNode;
        public GameObject selectedNode;
        public GameObject unselectedNode;

        [HideInInspector]
        public int costTypeId;

        public event Action<PayCheckTab> onClick;

        private int _num;

        public EPayTabType tabType { get; private set; }

        public void InitTab(string title, int num, EPayTabType type)
        {
            tabType = type;
            titleLabel.text = title;
            if (selectedTitleLabel != null)
            {
                selectedTitleLabel.text = title;
            }
            SetNum(num);
        }

        public void SetTabState(EPayCheckTabState state)
        {
            selectedNode.SetActive(state == EPayCheckTabState.Selected);
            unselectedNode.SetActive(state == EPayCheckTabState.Unselected);
        }

        public void SetNum(int num)
        {
            _num = Mathf.Max(0, num);
            numLabel.text = _num.ToString();
            numNode.SetActive(_num > 0);
        }

        public void RefreshNum()
        {
            SetNum(_num - 1);
        }

        public void OnClick()
        {
            if (onClick != null)
            {
                onClick(this);
            }
        }
    }
}
