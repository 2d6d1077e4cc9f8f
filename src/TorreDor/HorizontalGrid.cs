/*
 * Places cloned children in one row inside an NGUI scroll view, each width units right of the one
 * before. It shows or hides the previous and next buttons from the panel's scroll offset. The
 * buttons move the view by 500 units, and button state is checked again every physics step and
 * after each move.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
	public class HorizontalGrid : MonoBehaviour
	{
		public int width;

		public int showNum;

		public UIButton preBtn;

		public UIButton nextBtn;

		public UIScrollView scrollview;

		private List<GameObject> children = new List<GameObject>();

		public List<GameObject> GetChildren()
		{
			return children;
		}

		private void FixedUpdate()
		{
			_updateButtonState();
		}

		public void OnPre()
		{
			scrollview.MoveRelative(new Vector3(500f, 0f, 0f));
			_updateButtonState();
		}

		public void OnNext()
		{
			scrollview.MoveRelative(new Vector3(-500f, 0f, 0f));
			_updateButtonState();
		}

		private void _updateButtonState()
		{
			if (children != null && children.Count > showNum)
			{
				// Offset divided by half the panel width gives the scrolled step count; offset 600
				// with width 400 gives 3. A button hides only on exactly 0 or exactly Count -
				// showNum.
				int scrolledChildCount = (int)(scrollview.panel.clipOffset.x / (scrollview.panel.width / 2f));
				if (scrolledChildCount == 0)
				{
					preBtn.gameObject.SetActive(false);
					nextBtn.gameObject.SetActive(true);
				}
				else if (scrolledChildCount == children.Count - showNum)
				{
					preBtn.gameObject.SetActive(true);
					nextBtn.gameObject.SetActive(false);
				}
				else
				{
					preBtn.gameObject.SetActive(true);
					nextBtn.gameObject.SetActive(true);
				}
			}
			else
			{
				preBtn.gameObject.SetActive(false);
				nextBtn.gameObject.SetActive(false);
			}
		}

		public GameObject AddChild(GameObject child, string name)
		{
			GameObject newChild = UnityEngine.Object.Instantiate(child);
			newChild.transform.SetParent(base.transform);
			newChild.transform.localPosition = new Vector3(width * children.Count, 0f, 0f);
			newChild.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
			children.Add(newChild);
			newChild.name = name;
			newChild.SetActive(true);
			return newChild;
		}

		public void ReSetCenter()
		{
			scrollview.ResetPosition();
		}

		public void RemoveAllChild()
		{
			// The list is cleared along with the objects, so the next AddChild starts again at x =
			// 0.
			children.Clear();
			NGUITools.DestroyChildren(base.transform);
		}
	}
}
