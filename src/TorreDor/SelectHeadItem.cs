/*
 * One head of the head choice: its picture and the mark shown while it is the chosen one. A tap
 * calls back with the head.
 */
using System;
using calmefen;
using UnityEngine;

namespace TorreDor
{
    public class SelectHeadItem : MonoBehaviour
    {
        public UITexture headTexture;
        public GameObject selectedMark;

        public HeadData head { get; private set; }

        private Action<SelectHeadItem> _onSelect;

        public void Set(HeadData head, Action<SelectHeadItem> onSelect)
        {
            this.head = head;
            _onSelect = onSelect;
            headTexture.mainTexture = ResourcesEx.LoadResourcesOrLocal<Texture>("mail_texture/head_" + head.id);
        }

        public void SetSelected(bool selected)
        {
            NGUITools.SetActive(selectedMark, selected);
        }

        public void OnClick()
        {
            if (_onSelect != null)
            {
                _onSelect(this);
            }
        }
    }
}
