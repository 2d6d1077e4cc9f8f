/*
 * One row of the NGUI level list. It holds its data index, shows a title and level number, tints
 * its background when selected, and reports clicks through onSelected. The level setter prefixes
 * the current label text, so the title must be set first.
 */
using System;
using UnityEngine;

namespace TorreDor {
	public class LevelListItem: MonoBehaviour {
        public UISprite background;

		UIWidget mWidget;
        private int _index;
        private int _level;

        void OnEnable () { mWidget = GetComponent<UIWidget>(); }

        public UIWidget Widget { get { return mWidget; } }

        public bool isSelected { set {
                // Light green when selected, white otherwise.
                Color color = value ? new Color(0.5f, 0.8f,0.5f) : new Color(1f, 1f, 1f);
                background.color = color;
            }
        }
        public int index { get { return _index; } set { _index = value; } }
        /// <summary>
        /// Each set prepends again; title "Forest" followed by level 12 gives "12   Forest".
        /// </summary>
        public int level { get { return _level; } set { _level = value; titleLabel.text =_level.ToString() +"   "+ titleLabel.text; } }

        public UILabel titleLabel;
		public string title { set {
                titleLabel.text = value;
            }
        }

		public event Action<int> onSelected = (int a) => { /* impl Action */ };

        /// <summary>
        /// NGUI calls OnClick on the clicked object; the row reports its data index, not its
        /// position on screen.
        /// </summary>
        public void OnClick() {
            onSelected(index);
        }
	}
}
