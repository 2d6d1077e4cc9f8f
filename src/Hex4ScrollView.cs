/*
 * Every frame, hides scroll-view children outside the visible width plus a margin and shows them
 * again once they come back into range.
 */
using UnityEngine;

/// <summary>
/// Refinement of UIScrollView which only remembers active pieces, this is for performance efficiency.
/// [use]
/// 1.add this script on scrollview objects
/// 2.set wrap content script to name of this script
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(UIPanel))]
public class Hex4ScrollView : UIScrollView
{
	public float activationThreshold;
	private void Update()
	{
		UpdateActivePieces();
	}

	private void UpdateActivePieces()
	{
		float mScrollViewWidth = GetComponent<UIPanel>().width;
		// Content moves by minus the view's x, so the window is centered there. With width 800,
		// threshold 100 and x at -1000 the window runs from 500 to 1500, so a child at 1600 with
		// half-width 50 starts at 1550 and is hidden.
		float maxOffset = -this.transform.localPosition.x + (mScrollViewWidth / 2 + activationThreshold);
		float minOffset = -this.transform.localPosition.x - (mScrollViewWidth / 2 + activationThreshold);
		bool updates = false;

		for (int i = 0, imax = this.transform.childCount; i < imax; ++i)
		{
			GameObject child = transform.GetChild(i).gameObject;
			UIWidget childWidget = child.GetComponent<UIWidget>();
			float halfWidth = childWidget != null ? childWidget.width / 2 : 0;
			float childX = child.transform.localPosition.x;
			if (childX + halfWidth < minOffset || childX - halfWidth > maxOffset)
			{
				if (child.activeSelf)
				{
					NGUITools.SetActive(child, false);
					updates = true;
				}
			}
			else if (!child.activeSelf)
			{
				NGUITools.SetActive(child, true);
				updates = true;
			}
		}

		if (updates)
		{
			// Clearing this makes the base view recompute its bounds from the children that are
			// now active.
			mCalculatedBounds = false;
		}
	}
}
