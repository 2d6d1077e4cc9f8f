/*
 * Holds the pet grid's cells, gathered from child nodes, and answers position queries for the
 * drag, drop and setup code. Awake collects the nodes and derives the vertical band used for depth
 * sorting, so that band is ready before any query runs. Each lookup scans every node: by grid
 * coordinates, by plain distance, by horizontal distance within a radius, or at random. Most
 * lookups can skip occupied cells.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AStartGrid : MonoBehaviour
{

	AStartIndex[] nodes;

	/// <summary>
	/// Half a cell beyond the highest and lowest node rows. Both stay 0 when there are no nodes, so
	/// every sorting query then returns 0.
	/// </summary>
	float farY;
	float nearY;

	void Awake ()
	{
		nodes = GetComponentsInChildren<AStartIndex> ();

		InitOrederInLayerArea ();
	}

	// Use this for initialization
	void Start ()
	{
		UITexture[] renderers = GetComponentsInChildren<UITexture> ();

		foreach (UITexture item in renderers) {
			item.enabled = false;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}


	void InitOrederInLayerArea ()
	{
		List<float> ys = new List<float> ();
		for (int n = 0; n < nodes.Length; n++) {
			ys.Add (nodes [n].transform.localPosition.y);
		}
		// Sorted ascending, so rows at 0 and 300 with a cell height of 100 give farY 350 and nearY
		// -50.
		ys.Sort ();

		if (ys.Count > 0) {
			farY = ys [ys.Count - 1] + CharacterConstants.GRID_HEIGHT / 2f;
			nearY = ys [0] - CharacterConstants.GRID_HEIGHT / 2f;
		}
	}

	public void Clear ()
	{
		if (nodes != null) {
			for (int n = 0; n < nodes.Length; n++) {
				nodes [n].Clear ();
			}
		}
	}

	/// <summary>
	/// Lower positions get larger orders and so draw in front. With the band above, y 100 gives
	/// floor(250 / 20) = 12 and y 340 gives 0. At or below nearY the result is 50, at or above farY
	/// plus 200 it is 100, and from 350 up to 550 it is 0.
	/// </summary>
	public int CaculateSortingOrderInLayer (float posY)
	{
		if (farY > nearY) {

			if (posY > nearY && posY < farY) {
				return Mathf.FloorToInt (Mathf.Abs (farY - posY) / CharacterConstants.ORDER_IN_LAYER_STEP);
			} else {
				if (posY >= (farY + CharacterConstants.BIG_CHARACTER_HEIGHT))
					return 100;

				if (posY <= nearY)
					return 50;
			}

		} else {
			return 0;
		}
		return 0;
	}

	/// <summary>
	/// Gets the nearest node.
	/// 对于可以拖动的，传true
	/// 对于不能拖动的，例如掉落，传false
	/// </summary>
	/// <returns>The nearest node.</returns>
	/// <param name="pos">Position.</param>
	/// <param name="includeBlock">If set to <c>true</c> include block.</param>
	public AStartIndex getNearestNode (Vector3 pos, bool includeBlock)
	{
		// Scores by Manhattan distance. With includeBlock false, occupied cells are skipped, so
		// the result is null when all are taken. List.Sort is not stable, so ties have no fixed
		// winner.
		List<DistanceIndexMap> distances = new List<DistanceIndexMap> ();
		for (int n = 0; n < nodes.Length; n++) {
			AStartIndex node = nodes [n];
			DistanceIndexMap info = new DistanceIndexMap ();
			float xDelta = Mathf.Abs (pos.x - node.gameObject.transform.localPosition.x);
			float yDelta = Mathf.Abs (pos.y - node.gameObject.transform.localPosition.y);

			if (!includeBlock) {
				if (!node.isBlock) {
					info.distance = xDelta + yDelta;
					info.node = node;
					distances.Add (info);
				}
			} else {
				info.distance = xDelta + yDelta;
				info.node = node;
				distances.Add (info);
			}
		}
		distances.Sort (new DistanceCompare ());
		if (distances.Count > 0) {
			return distances [0].node;
		}
		return null;
	}

	/// <summary>
	/// Gets the index of the grid by.
	/// </summary>
	/// <returns>The grid by index.</returns>
	/// <param name="i">The index.</param>
	/// <param name="j">J.</param>
	public AStartIndex getGridByIndex (int i, int j)
	{
		for (int n = 0; n < nodes.Length; n++) {
			if (nodes [n].i == i && nodes [n].j == j) {
				return nodes [n];
			}
		}
		return null;
	}


	/// <summary>
	/// Gets the horizontally nearest node within the radius.
	/// </summary>
	/// <returns>The nearest drop node.</returns>
	/// <param name="pos">Position.</param>
	/// <param name="includeBlock">If set to <c>true</c> include block.</param>
	/// <param name="radius">Radius.</param>
	public AStartIndex getNearestDropNode (Vector3 pos, bool includeBlock, float radius)
	{
		// Scores by the horizontal gap alone and keeps only nodes within radius of pos.x, so nodes
		// sharing an x tie.
		List<DistanceIndexMap> distances = new List<DistanceIndexMap> ();
		for (int n = 0; n < nodes.Length; n++) {
			AStartIndex node = nodes [n];
			DistanceIndexMap info = new DistanceIndexMap ();
			float xDelta = Mathf.Abs (pos.x - node.gameObject.transform.localPosition.x);
			float yDelta = Mathf.Abs (pos.y - node.gameObject.transform.localPosition.y);


			if (xDelta <= radius) {

				if (!includeBlock) {
					if (!node.isBlock) {
						info.distance = xDelta;
						info.node = node;
						distances.Add (info);
					}
				} else {
					info.distance = xDelta;
					info.node = node;
					distances.Add (info);
				}
			}
		}
		distances.Sort (new DistanceCompare ());
		if (distances.Count > 0) {
			return distances [0].node;
		}
		return null;
	}

	/// <summary>
	/// 得到随机格子
	/// </summary>
	/// <returns>The random index.</returns>
	public AStartIndex getRandomIndex (bool isBlockOK)
	{
		int count = nodes.Length;
		if (count == 0) {
			return null;
		}
		// When blocked cells are refused, up to count more random picks are tried. After that a
		// scan returns the first free node, or null if all are blocked.
		int index = Random.Range (0, count);
		AStartIndex node = nodes [index];
		if (isBlockOK) {
			return node;
		} else {
			if (node.isBlock) {

				int n = 0;
				while (node.isBlock) {

					index = Random.Range (0, count);
					node = nodes [index];
					n++;
					if (n >= count) {
						for (int i = 0; i < count; i++) {
							node = nodes [i];
							if (!node.isBlock) {
								return node;
							}
						}
						return null;
					}
				}

			} else {
				return node;
			}
		}

		return node;
	}


	/// <summary>
	/// Determines whether this instance is in grid the specified pos.
	/// 先确定所有对应的点，（x，y）附近的列表，再对列表排序
	/// </summary>
	/// <returns><c>true</c> if this instance is in grid the specified pos; otherwise, <c>false</c>.</returns>
	/// <param name="pos">Position.</param>
	public bool isInGrid (Vector3 pos)
	{
		// yList gets the rows of nodes within half a cell width of pos.x, and xList the columns of
		// nodes within half a cell height of pos.y.
		List<float> xList = new List<float> ();
		List<float> yList = new List<float> ();
		for (int n = 0; n < nodes.Length; n++) {
			AStartIndex node = nodes [n];
			if (Mathf.Abs (node.transform.localPosition.x - pos.x) <= CharacterConstants.GRID_WIDTH / 2f) {
				yList.Add (node.transform.localPosition.y);
			}
			if (Mathf.Abs (node.transform.localPosition.y - pos.y) <= CharacterConstants.GRID_HEIGHT / 2f) {
				xList.Add (node.transform.localPosition.x);
			}
		}
		xList.Sort ();
		yList.Sort ();

		if (xList.Count == 0 || yList.Count == 0) {
			return false;
		}
		// At least three nodes must be seen in all. A single column must be within a quarter width
		// (50) and a single row within a quarter height (25). Otherwise pos must lie between
		// neighbouring sorted columns and between neighbouring sorted rows, so nodes at x 0 and
		// 200, y 0 and 100 accept (150, 60) with xx and yy both 0.
		if (xList.Count + yList.Count <= 2) {
			return false;
		}

		if (xList.Count == 1) {
			if (Mathf.Abs (xList [0] - pos.x) < CharacterConstants.GRID_WIDTH / 4f) {
				return true;
			} else {
				return false;
			}

		} else if (yList.Count == 1) {
			if (Mathf.Abs (yList [0] - pos.y) < CharacterConstants.GRID_HEIGHT / 4f) {
				return true;
			} else {
				return false;
			}
		} else {
			int xx = -1;
			int yy = -1;
			for (int i = 0; i < xList.Count - 1; i++) {
				if (xList [i] <= pos.x && xList [i + 1] >= pos.x) {
					xx = i;
					break;
				}
			}
			for (int j = 0; j < yList.Count - 1; j++) {
				if (yList [j] <= pos.y && yList [j + 1] >= pos.y) {
					yy = j;
					break;
				}
			}
			if (xx == -1 || yy == -1) {
				return false;
			}
		}

		return true;
	}

}


/// <summary>
/// 距离，索引
/// </summary>
class DistanceIndexMap
{
	public float distance;

	public AStartIndex node;

}

class DistanceCompare : IComparer<DistanceIndexMap>
{
	public int Compare (DistanceIndexMap x, DistanceIndexMap y)
	{

		return x.distance.CompareTo (y.distance);
	}
}
